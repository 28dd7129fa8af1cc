/*
 * Handles the reply to the interval read: it takes the minutes from the frame and estimates the
 * record count for the progress bar. It then writes the range and passes on to the next state.
 */
using System;
using System.Linq;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Logger;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Logger
{
    /// <summary>
    /// Reads the device's logging interval, then sends the time range of the request and hands over
    /// to the time range state.
    /// </summary>
    public class LoggerGatheringIntervalState : CommunicationStateBase
    {
        private LoggerRetrivalRequest _request;
        protected LoggerContext Context => (LoggerContext)base.Context;

        public LoggerGatheringIntervalState(LoggerContext context, IMvxMessenger messenger, LoggerRetrivalRequest request) : base(context, messenger)
        {
            _request = request;
            Context.EventLogger.Log(new StringMessage("-> Getting logger interval"));
        }

        protected override void HandleInner(NfcData data)
        {
            var frame = data.Contents.DoapFrames.FirstOrDefault(f => f.SubsysIndex == LoggerFrameBuilder.LoggerSubsystem
                && f.DataObjIndex == LoggerFrameBuilder.IntervalDataObjectIndex);
            // A missing frame, a device error code or fewer than two bytes of data stops the
            // download with a translated error.
            if (frame == null || frame.GetErrorCode() != 0 || frame.Data == null || frame.Data.Length < 2)
            {
                throw new Exception("App.Error.UnexpectedData".Translate());
            }

            int minutes = BitConverter.ToInt16(frame.Data, 0);
            _request = new LoggerRetrivalRequest(_request.Request, _request.From, _request.To,
                new IntervalOptions { Interval = minutes, Name = "Interval" });
            if (minutes > 0)
            {
                // For a 24-hour range and a 15-minute interval, 1440 / 15 gives 96 records. A
                // range shorter than one interval still counts 1, and a zero or negative interval
                // leaves the total as it was.
                Context.TotalRecords = Math.Max(1, (int)((_request.To - _request.From).TotalMinutes / minutes));
            }

            var nc = LoggerFrameBuilder.GetTimeRangeContents(Context, _request);
            Context.Communicator.Write(nc);
            // The state changes before RequestDispatch, so the reply to the range write goes to
            // the new state.
            Context.GotoState(new LoggerSettingTimeRangeState(Context, _messenger, _request));
            Context.Communicator.RequestDispatch();
        }
    }
}
