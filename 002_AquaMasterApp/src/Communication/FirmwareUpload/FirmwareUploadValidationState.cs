/*
 * Reads the device's answer to the validate request. If that answer reports no error, it sends
 * apply-and-restart and publishes a successful finish; otherwise it publishes a failed finish. In
 * both cases the dispatcher is then reset.
 */
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Extensions;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.FirmwareUpload
{
    internal class FirmwareUploadValidationState : CommunicationStateBase
    {
        protected FirmwareUploadContext Context => (FirmwareUploadContext)base.Context;

        public FirmwareUploadValidationState(FirmwareUploadContext context, IMvxMessenger messenger) : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            // Only the first frame's error code is examined. An empty frame list makes this index
            // throw.
            if (data.Contents.DoapFrames[0].GetErrorCode() == 0)
            {
                var rc = FirmwareUploadFrameBuilder.FirmwareUploadApplyAndRestartContents(Context);
                Context.Communicator.Write(rc);
                Context.Communicator.RequestDispatch();
                _messenger.Publish(new FirmwareUploadFinishedEvent(this));
            }
            else
            {
                _messenger.Publish(new FirmwareUploadFinishedEvent(this, false));
            }
            // This runs after both branches and ends the session whether validation succeeded or
            // not.
            Context.Dispatcher.Reset(true);
        }
    }
}
