/*
 * Waits for the device to acknowledge the start request. A valid acknowledgement is exactly one
 * frame on subsystem 0x0D, data object 0x01, with error code 0. On that, it turns off the CRC
 * check, sends the first data message and moves to FirmwareUploadSendNextPacketState; an empty
 * file goes straight to validation. Any other reply causes the start request to be sent again
 * while staying in this state. Null contents or a missing zero block leave only the dispatch
 * request at the end.
 */
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Extensions;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.FirmwareUpload
{
    internal class ReadyForUploadState : CommunicationStateBase
    {
        protected FirmwareUploadContext Context => (FirmwareUploadContext)base.Context;

        public ReadyForUploadState(FirmwareUploadContext context, IMvxMessenger messenger) : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            // If either is null, nothing is written, and the state only asks for the next
            // dispatch.
            if (data.Contents != null && Context.ZeroBlock != null)
            {
                var doapFrames = data.Contents.DoapFrames;
                // All four conditions must hold. For example, a reply with two frames, or one
                // frame carrying a nonzero error code, falls to the resend branch.
                if (doapFrames.Length == 1 && doapFrames[0].SubsysIndex == FirmwareUploadFrameBuilder.FirmwareDownloadSubSystem &&
                    doapFrames[0].DataObjIndex == FirmwareUploadFrameBuilder.FirmwareDownloadStartDataObjectIndex && doapFrames[0].GetErrorCode() == 0)
                {
                    DoapFrame._ignoreCrc();
                        //trim CRC check since the firmware can be larger than 255 blocks and raises the 0x06 error on block number

                    var nc = FirmwareUploadFrameBuilder.FirmwareUploadPacketContents(Context);
                    // A file that fits in a single chunk is sent as one packet too; only an empty
                    // file goes straight to validation.
                    if (nc.DoapFrames.Length > 0)
                    {
                        // CurrentBlock counts data messages sent, starting at 1 for this first
                        // one.
                        Context.CurrentBlock++;
                        Context.Communicator.Write(nc);
                        // Here the write comes before the state change, but both happen before the
                        // single RequestDispatch at the end, so the next reply still reaches the
                        // new state.
                        Context.GotoState(new FirmwareUploadSendNextPacketState(Context, _messenger));
                    }
                    else
                    {
                        // UploadFinished is set only on this empty-file path.
                        Context.UploadFinished = true;
                        Context.Communicator.Write(FirmwareUploadFrameBuilder.FirmwareUploadEndValidationContents(Context));
                        Context.GotoState(new FirmwareUploadValidationState(Context, _messenger));
                    }
                }
                else
                {
                    // The start request is sent again, and the state stays as it is, so the next
                    // reply is checked again.
                    var rc = FirmwareUploadFrameBuilder.FirmwareUploadInitializeContents(Context);
                    Context.Communicator.Write(rc);
                }
            }

            // This runs for every branch, so each reply leads to a further exchange.
            Context.Communicator.RequestDispatch();
        }
    }
}
