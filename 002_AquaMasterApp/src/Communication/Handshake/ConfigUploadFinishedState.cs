/*
 * Handles the device's answer to a configuration upload. The answer must be block 0 with at least
 * one frame, or a translated error is thrown. Frames with a nonzero error code are collected and
 * published in ConfigSentEvent. The handshake then continues by choosing CollectNextFrameState or
 * FinalState from the block counters and requesting the next block.
 */
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Extensions;
using MvvmCross.Plugins.Messenger;
using System;
using System.Collections.Generic;

namespace AquaMaster.App.Communication.Handshake
{
    internal class ConfigUploadFinishedState : CommunicationStateBase
    {
        public ConfigUploadFinishedState(HandshakeContext context, IMvxMessenger messenger) : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            DoapFrame[] doapFrames = data.Contents.DoapFrames;
            // A nonzero block number, or a reply with no frames, means the answer does not belong
            // to the upload.
            if (data.Contents.BlockNumber != 0 || doapFrames.Length < 1)
            {
                throw new Exception("App.Error.SendConfigError".Translate());
            }

            // A frame counts as failed when its error code is not 0. An empty Errors list means
            // every value was accepted.
            List<DoapFrame> failedFrames = new List<DoapFrame>();
            foreach (var frame in data.Contents.DoapFrames)
            {
                if (frame.GetErrorCode() != 0)
                {
                    failedFrames.Add(frame);
                }
            }

            // The downcast is needed because the block counters live on HandshakeContext.
            HandshakeContext ctx = (HandshakeContext)Context;
            _messenger.Publish(new ConfigSentEvent(this) { Errors = failedFrames });

            // A device with a single block answers the next request with its last block.
            Context.GotoState(ctx.CurrentBlock >= ctx.TotalBlocksAvailable
                ? (CommunicationStateBase)new FinalState(ctx, _messenger)
                : new CollectNextFrameState(ctx, _messenger));
            // The state is chosen before this request is written, so the device's answer reaches
            // that state.
            NfcContents nextBlockRequestContents = HandshakeFrameBuilder.CreateNextBlockRequest(ctx);
            Context.Communicator.Write(nextBlockRequestContents);
            Context.Communicator.RequestDispatch();
        }
    }
}
