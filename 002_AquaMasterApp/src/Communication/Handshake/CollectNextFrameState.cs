/*
 * Handshake state that collects the device's data blocks in order. A reply whose block number
 * differs from CurrentBlock throws a translated error. Otherwise its frames and block number are
 * recorded, the context moves to the next block, and a request for that block is sent. Once
 * CurrentBlock reaches TotalBlocksAvailable, FinalState takes over to receive the last block.
 */
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Extensions;
using MvvmCross.Plugins.Messenger;
using System;

namespace AquaMaster.App.Communication.Handshake
{
    internal class CollectNextFrameState : CommunicationStateBase
    {

        protected HandshakeContext Context => (HandshakeContext)base.Context;
        public CollectNextFrameState(HandshakeContext context, IMvxMessenger messenger) : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            if (data.Contents.BlockNumber != Context.CurrentBlock)
            {
                throw new Exception("App.Error.UnexpectedData".Translate());
            }

            // FinalState later counts these recorded block numbers to confirm that every data
            // block arrived.
            Context.CollectedFrames.AddRange(data.Contents.DoapFrames);
            Context.CollectedBlocks.Add(data.Contents.BlockNumber);
            Context.NextBlock();

            var nextBlockRequestContents = HandshakeFrameBuilder.CreateNextBlockRequest(Context);
            // The request is written even when the state is about to change, because the last
            // block still has to be fetched.
            Context.Communicator.Write(nextBlockRequestContents);

            // The comparison uses CurrentBlock after NextBlock, so the switch happens once the
            // block now being requested is the last one.
            if (Context.CurrentBlock >= Context.TotalBlocksAvailable)
            {
                Context.GotoState(new FinalState(Context, _messenger));
            }

            Context.Communicator.RequestDispatch();
        }
    }
}
