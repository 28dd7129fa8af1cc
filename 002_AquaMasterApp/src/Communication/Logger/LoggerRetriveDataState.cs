/*
 * Reads logger records in a loop. Each reply's frames are checked, frames matching the request are
 * appended to the context, progress grows by the record counts, and the next record request is
 * sent. Handle wraps HandleInner with retries. An exception triggers another dispatch without
 * resending, up to five times in a row. After that, or on a fault or missing data, any collected
 * frames are published as interrupted and the session is reset with a toast. An empty reply or a
 * frame error ends the read normally.
 */
using System;
using System.Linq;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Logger;

using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Logger
{
    public class LoggerRetriveDataState : CommunicationStateBase
    {
        private LoggerRetrivalRequest _request;
        public const string Totalizer = "Totalizer";
        /// <summary>
        /// This counts consecutive failed replies and goes back to 0 after each fully handled one.
        /// </summary>
        private int retryAttemps;
        private const int numberOfRetryAttepms = 5;

        protected LoggerContext Context => (LoggerContext)base.Context;
        public LoggerRetriveDataState(LoggerContext context, IMvxMessenger messenger, LoggerRetrivalRequest request) : base(context, messenger)
        {
            _request = request;
            Context.EventLogger.Log(new StringMessage("-> Getting logger data"));
        }

        /// <summary>
        /// The event argument is not read. Whatever has been collected so far is published as
        /// interrupted.
        /// </summary>
        public void Cancel(LoggerCancelEvent obj)
        {
            EndCommunication(true);
        }

        /// <summary>
        /// It overrides the base handling to add retries, and it reports partial data when the read
        /// cannot continue.
        /// </summary>
        public override void Handle(NfcData data)
        {
            if (!data.FaultType.HasValue && data.Contents != null)
            {
                try
                {
                    HandleInner(data);
                }
                catch (Exception)
                {
                    // From 0 to 4 each failure adds one and asks for another dispatch. That gives
                    // five retries, and the sixth consecutive failure ends the read.
                    if (retryAttemps < numberOfRetryAttepms)
                    {
                        retryAttemps++;
                        Context.Communicator.RequestDispatch();
                        return;
                    }
                    else
                    {
                        SaveRecievedData(interupted:true);
                        Context.Dispatcher.Reset(true);
                        _messenger.Publish(new ToastMessageEvent(this, "App.Error.OperationFailed".Translate()));
                    }
                }
            }
            else if (data.FaultType.HasValue && data.Contents == null)
            {
                // A fault with no contents ends the read, and the fault type is added to the
                // toast.
                SaveRecievedData(interupted: true);
                Context.Dispatcher.Reset(true);
                _messenger.Publish(new ToastMessageEvent(this, "App.Error.OperationFailed".Translate() + ": " + data.FaultType));
            }
            else
            {
                // This covers the remaining cases: a fault that still carries contents, or no
                // fault with null contents.
                SaveRecievedData(interupted: true);
                Context.Dispatcher.Reset(true);
                _messenger.Publish(new ToastMessageEvent(this, "App.Error.DispatchFailed".Translate()));
            }
        }

        /// <summary>
        /// Unlike EndCommunication, this publishes only when at least one frame was collected.
        /// </summary>
        private void SaveRecievedData(bool interupted = false)
        {
            if (Context.DoapFrames.Any())
            {
                _messenger.Publish(new LoggerRawDataRecievedEvent(this, Context.DoapFrames, _request, interupted));
            }
        }

        protected override void HandleInner(NfcData data)
        {
            // An empty reply ends the read as complete, not interrupted.
            if (!data.Contents.DoapFrames.Any())
            {
                EndCommunication(false);
                return;
            }

            foreach (var frame in data.Contents.DoapFrames)
            {
                // A nonzero error on any frame also ends the read as not interrupted. Matching
                // frames earlier in the same reply are already stored.
                if (frame.GetErrorCode() != 0)
                {
                    EndCommunication(false);
                    return;
                }

                // Only frames for the requested service and logger-request index are stored; other
                // frames are skipped.
                if (frame.SubsysIndex == _request.Request.ServiceId && frame.DataObjIndex == _request.Request.LoggerRequest)
                {
                    Context.DoapFrames.Add(frame);
                }
            }

            int recordsInReply = 0;
            foreach (var frame in data.Contents.DoapFrames)
            {
                // The first data byte of every frame, stored or not, is added as that frame's
                // record count. For example, frames with first bytes 3 and 4 add 7. A frame with
                // no data throws here, and Handle treats that as a retry.
                recordsInReply += frame.Data[0];
            }

            Context.UpdateProgress(recordsInReply);

            NfcSettings._makeLongRunning();

            //if will throw it will be caught later on
            NfcContents nf = LoggerFrameBuilder.GetNextRecordContents(Context, _request);
            Context.Communicator.Write(nf);
            Context.Communicator.RequestDispatch();
            // The counter is cleared only after the write and dispatch succeed, so a throw there
            // still counts as a failure.
            retryAttemps = 0;
        }

        /// <summary>
        /// This always publishes, even when nothing was collected, and then resets the session.
        /// </summary>
        private void EndCommunication(bool interupted)
        {
            _messenger.Publish(new LoggerRawDataRecievedEvent(this, Context.DoapFrames, _request, interupted));
            Context.Dispatcher.Reset(true);
        }
    }
}
