/*
 * Handles each device reply while data packets are being sent, without inspecting the reply's
 * contents. It publishes progress, then asks the frame builder for the next slice and sends it.
 * When no frames remain, it moves to FirmwareUploadValidationState and sends the validate request.
 */
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.FirmwareUpload
{
    internal class FirmwareUploadSendNextPacketState : CommunicationStateBase
    {
        protected FirmwareUploadContext Context => (FirmwareUploadContext)base.Context;

        public FirmwareUploadSendNextPacketState(FirmwareUploadContext context, IMvxMessenger messenger) : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            DebugHelper.FirmwareDownloadDebugInfo(data, Context.CurrentBlock);

            // CurrentPacket counts the chunks already built, so progress runs from the chunks sent
            // so far up to TotalPacketsCount.
            _messenger.Publish(new FirmwareUploadProgressChangedEvent(this, Context.CurrentPacket, Context.TotalPacketsCount));

            var nc = FirmwareUploadFrameBuilder.FirmwareUploadPacketContents(Context);
            if (nc.DoapFrames.Length > 0)
            {
                // CurrentBlock counts data messages written, not chunks; one message holds up to
                // nine chunks.
                Context.CurrentBlock++;
                Context.Communicator.Write(nc);
                Context.Communicator.RequestDispatch();
            }
            else
            {
                // The state changes before the write and the dispatch, so the device's validation
                // answer reaches FirmwareUploadValidationState.
                Context.GotoState(new FirmwareUploadValidationState(Context, _messenger));
                Context.Communicator.Write(FirmwareUploadFrameBuilder.FirmwareUploadEndValidationContents(Context));
                Context.Communicator.RequestDispatch();
            }
        }
    }
}
