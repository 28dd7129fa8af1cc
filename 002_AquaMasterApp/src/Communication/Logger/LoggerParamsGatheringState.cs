/*
 * First state of a logger read. At construction it subscribes to LoggerRetrivalParamsEvent and
 * keeps the most recent request. On the first NFC data it vibrates, switches to long-running mode,
 * and initializes the context. It then publishes progress 0 of 1 and sends the interval query.
 * That request is handed to LoggerGatheringIntervalState.
 */
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Logger;
using AquaMaster.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Logger
{
    public class LoggerParamsGatheringState : CommunicationStateBase
    {
        private readonly MvxSubscriptionToken _loggerParamsEventToken;
        private LoggerRetrivalRequest _request;

        private bool _requestSent;
        public LoggerParamsGatheringState(ICommunicationContext context, IMvxMessenger messenger) : base(context, messenger)
        {
            // The token is kept in a field so the subscription lasts as long as this state; the
            // finalizer disposes it.
            _loggerParamsEventToken = _messenger.Subscribe<LoggerRetrivalParamsEvent>((req) => _request = req.Request);
        }

        protected LoggerContext Context => (LoggerContext)base.Context;

        public static int NumberOfrequestFrames = 2;

        ~LoggerParamsGatheringState()
        {
            _loggerParamsEventToken.Dispose();
        }

        protected override void HandleInner(NfcData data)
        {
            Mvx.Resolve<IVibrator>().Vibrate(200);
            NfcSettings._makeLongRunning();

            Context.InitializeContext(data.Contents);

            _messenger.Publish(new ProgressBarForPacketsChangedEvent(this, 0, 1, false));
            var nc = LoggerFrameBuilder.GetLoggerInterval(Context);
            Context.Communicator.Write(nc);
            // The request is passed as it stands when data arrives. It is null if no
            // LoggerRetrivalParamsEvent was published before then.
            Context.GotoState(new LoggerGatheringIntervalState(Context, _messenger, _request));
            Context.Communicator.RequestDispatch();
        }
    }
}
