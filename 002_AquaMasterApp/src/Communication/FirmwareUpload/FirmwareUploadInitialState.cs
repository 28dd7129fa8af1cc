/*
 * Handles the first tag contact of a firmware upload. It vibrates, switches NFC to long-running
 * mode, and initializes the context from the received zero block. It then sends the start request
 * and hands control to ReadyForUploadState.
 */
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.FirmwareUpload
{
    internal class FirmwareUploadInitialState : CommunicationStateBase
    {
        protected FirmwareUploadContext Context => (FirmwareUploadContext)base.Context;
        public FirmwareUploadInitialState(FirmwareUploadContext context, IMvxMessenger messenger) : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            Mvx.Resolve<IVibrator>().Vibrate(200);
            NfcSettings._makeLongRunning();
            Context.InitializeContext(data.Contents);

            var rc = FirmwareUploadFrameBuilder.FirmwareUploadInitializeContents(Context);
            Context.Communicator.Write(rc);
            // The state is switched before RequestDispatch, so the device's answer to the start
            // request is handled by ReadyForUploadState.
            Context.GotoState(new ReadyForUploadState(Context, _messenger));
            Context.Communicator.RequestDispatch();
        }
    }
}
