/*
 * Final handshake state. It publishes progress and requires the reply to be block
 * TotalBlocksAvailable. It records that block once and checks that every data block was collected.
 * It then logs the end and publishes DeviceArrivedEvent with the device ID and the de-duplicated
 * frames. A wrong block number or a missing block throws a translated error before anything is
 * published.
 */
using System;
using System.Linq;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Extensions;
using MvvmCross.Plugins.Messenger;
using AquaMaster.Core.Services.DevicesRepository;

using System.Collections.Generic;
using AquaMaster.Core.Services.CurrentDevice;

namespace AquaMaster.App.Communication.Handshake
{
    internal class FinalState : CommunicationStateBase
    {
        protected HandshakeContext Context => (HandshakeContext) base.Context;
        
        public FinalState(HandshakeContext context, IMvxMessenger messenger) : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            _messenger.Publish(new ProgressBarForPacketsChangedEvent(this, Context.CurrentBlock,
                Context.TotalBlocksAvailable, false));

            // For example, with 4 data blocks only a reply numbered 4 is accepted here.
            if (data.Contents.BlockNumber != Context.TotalBlocksAvailable)
            {
                throw new Exception("App.Error.IncompleteData".Translate());
            }

            // Add returns false for a block already recorded, so a repeated last block does not
            // add its frames twice.
            if (Context.CollectedBlocks.Add(data.Contents.BlockNumber))
            {
                Context.CollectedFrames.AddRange(data.Contents.DoapFrames);
            }

            // The zero block (number 0) is not one of the TotalBlocksAvailable data blocks.
            if (Context.CollectedBlocks.Count(b => b != 0) != Context.TotalBlocksAvailable)
            {
                throw new Exception("App.Error.IncompleteData".Translate());
            }

            Context.EventLogger.Log(new StringMessage("-> Handshake Ended"));
            // Distinct keeps the first collected frame for each subsystem and data-object pair, so
            // later frames with the same address are dropped.
            _messenger.Publish(new DeviceArrivedEvent(this, Context.ZeroBlock.DeviceId.ToString(), "AquaMaster4", Context.CollectedFrames.Distinct(new DoapFrameEqualityComparerNoValue())));
            
            // Resetting the dispatcher ends the handshake session after the event is sent.
            Context.Dispatcher.Reset(true);
        }
    }
}
