/*
 * Handles the first NFC read of a handshake. It initializes the shared context from the received
 * block and then takes one of two paths. If the current device has edited config values, it
 * uploads them; otherwise it records the block, asks for the next one, and moves to the collecting
 * state or the final state. The return in the upload path skips the closing dispatch request.
 */
using System.Collections.Generic;
using System.Linq;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Communication;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Events.Logic;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Handshake
{
    internal class InitialState : CommunicationStateBase
    {
        /// <summary>
        /// Hides the base property so states can reach the handshake fields without casting at each
        /// use.
        /// </summary>
        protected new HandshakeContext Context
        {
            get { return (HandshakeContext)base.Context; }
        }

        public InitialState(HandshakeContext context, IMvxMessenger messenger)
            : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            // Must come first, because it creates CollectedFrames and CollectedBlocks and sets the
            // counters used below.
            Context.InitializeContext(data.Contents);
            
            if (Context.CurrentDevice.AmDevice != null && Context.CurrentDevice.AmDevice.EditedConfigValues.Any())
            {
                // Config is pending, do the upload
                var configValues = Context.CurrentDevice.AmDevice.EditedConfigValues.Where(
                    v => v.DataObjectIndex != 255 && v.SubSysIndex != 255
                         && v.Value != null).ToList();

                // Values with either index equal to 255, or with a null value, are left out of the
                // upload.
                var configRequest = ConfigFrameBuilder.CreateConfigUploadContents(configValues,
                    Context.ZeroBlock, Context.IV, Context.Password);

                // Values that expect no reply from the device.
                var tobeRemovedValues = configValues.Where(x => x.ExpectResponse == false).ToList();
                
                if (tobeRemovedValues.Any())
                {
                    foreach (var value in tobeRemovedValues)
                    {
                        var registerValue = Context.CurrentDevice.AmDevice.EditedConfigValues
                            .SingleOrDefault(v => v.DataObjectIndex == value.DataObjectIndex && v.SubSysIndex == value.SubSysIndex);

                        // Removing them from the edited list keeps them from being sent in a later
                        // upload.
                        Context.CurrentDevice.AmDevice.EditedConfigValues.Remove(value);
                    }
                    Context.Communicator.Write(configRequest);
                    Context.Communicator.RequestDispatch();
                    // This path writes, dispatches and resets the dispatcher itself, and then
                    // returns before the shared dispatch at the end. No state change is made, so
                    // the context stays in InitialState.
                    Context.Dispatcher.Reset(true);

                    _messenger.Publish(new ConfigSentEvent(this) { ClearOnlyNotExpectingResponse = true });
                    return;
                }

                Context.Communicator.Write(configRequest);
                // All remaining values expect a reply, so the upload goes on in
                // ConfigUploadFinishedState. The dispatch request at the end of the method
                // follows.
                Context.GotoState(new ConfigUploadFinishedState(Context, _messenger));
            }
            else
            {
                // Proceed with regular flow
                Context.CollectedFrames.AddRange(data.Contents.DoapFrames);
                Context.CollectedBlocks.Add(data.Contents.BlockNumber);
                var handshakeRequest = HandshakeFrameBuilder.CreateNextBlockRequest(Context);
                Context.Communicator.Write(handshakeRequest);

                // CurrentBlock is 1 right after initialization. With a total of 1 the handshake
                // goes straight to FinalState; with a total of 5 it moves to
                // CollectNextFrameState.
                if (Context.CurrentBlock >= Context.TotalBlocksAvailable)
                {
                    Context.GotoState(new FinalState(Context, _messenger));
                }
                else
                {
                    Context.GotoState(new CollectNextFrameState(Context, _messenger));
                }
            }
            // Reached by both paths that change state, after the next state is set.
            Context.Communicator.RequestDispatch();
        }
    }
}
