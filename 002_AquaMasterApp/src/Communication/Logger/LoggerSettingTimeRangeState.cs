/*
 * Handles the device's answer after the time range is set. The reply must have at least one frame,
 * and the first frame must carry error code 0, otherwise a translated error is thrown. The state
 * then renews long-running mode, requests the first record, and moves to LoggerRetriveDataState
 * with the same request.
 */
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Logger;

using MvvmCross.Plugins.Messenger;
using System;
using System.Linq;

namespace AquaMaster.App.Communication.Logger
{
    public class LoggerSettingTimeRangeState : CommunicationStateBase
    {
        private LoggerRetrivalRequest _request;
        protected LoggerContext Context => (LoggerContext)base.Context;
        protected override void HandleInner(NfcData data)
        {
            // The first condition is checked first, so an empty reply throws before index 0 is
            // read.
            if (!data.Contents.DoapFrames.Any() || data.Contents.DoapFrames[0].GetErrorCode() != 0)
            {
                throw new Exception("App.Error.UnexpectedData".Translate());
            }

            NfcSettings._makeLongRunning();
            NfcContents nc = LoggerFrameBuilder.GetNextRecordContents(Context, _request);
            Context.Communicator.Write(nc);
            // The state changes after the write but before the dispatch, so the first record reply
            // reaches LoggerRetriveDataState.
            Context.GotoState(new LoggerRetriveDataState(Context, _messenger, _request));
            Context.Communicator.RequestDispatch();
        }

        public LoggerSettingTimeRangeState(LoggerContext context, IMvxMessenger messenger, LoggerRetrivalRequest request) : base(context, messenger)
        {
            _request = request;
            Context.EventLogger.Log(new StringMessage("-> Setting Time Range"));
        }
    }
}
