/*
 * Keeps the state of an NFC handshake that reads a device block by block. It holds the block
 * counters and collects the frames and block numbers read so far, and it publishes progress-bar
 * events. The handshake starts in InitialState. InitializeContext must run with block zero before
 * the counters and collections are used, since they are created there.
 */
using System.Collections.Generic;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Handshake
{
    internal class HandshakeContext : CommunicationContextBase
    {
        /// <summary>
        /// Used when block zero reports 0 available blocks. It is public and static, so changing it
        /// affects every later handshake.
        /// </summary>
        public static int DefaultNumberOfBlocks = 5;

        public IEventLogger EventLogger { get; private set; }

        public int TotalBlocksAvailable { get; private set; }

        public int CurrentBlock { get; private set; }

        public List<DoapFrame> CollectedFrames { get; private set; }

        /// <summary>
        /// A sorted set, so reading the same block twice records its number only once.
        /// </summary>
        public SortedSet<int> CollectedBlocks { get; private set; }

        public HandshakeContext(INfcDataDispatcher dispatcher, INfcCommunicator communicator,
            ICurrentDevice currentDevice, IDeviceRepository deviceRepository, IMvxMessenger messenger, IEventLogger eventLogger) : base(dispatcher, communicator, currentDevice, deviceRepository, messenger)
        {
            this.EventLogger = eventLogger;
            // Resets the progress bar to 0 of 1 before any block is read.
            _messenger.Publish(new ProgressBarForPacketsChangedEvent(this, 0, 1, false));
            GotoState(new InitialState(this, messenger));
        }

        public override void InitializeContext(NfcContents zeroBlock)
        {
            base.InitializeContext(zeroBlock);
            
            this.CollectedFrames = new List<DoapFrame>();
            this.CollectedBlocks = new SortedSet<int>();
            this.CurrentBlock = 1;
            // For example, a zero block reporting 8 gives 8 blocks, and one reporting 0 gives 5
            // blocks.
            this.TotalBlocksAvailable = this.ZeroBlock.NumBlocksAvailable != 0 ? this.ZeroBlock.NumBlocksAvailable : DefaultNumberOfBlocks;
            this.EventLogger.Log(new StringMessage("-> Handshake started"));
        }

        /// <summary>
        /// Publishes progress for the block just finished and then advances. For example, with
        /// block 1 of 5 this publishes 1/5 and CurrentBlock becomes 2.
        /// </summary>
        public void NextBlock()
        {
            _messenger.Publish(new ProgressBarForPacketsChangedEvent(this, CurrentBlock, TotalBlocksAvailable, false));
            CurrentBlock++;
        }
    }
}
