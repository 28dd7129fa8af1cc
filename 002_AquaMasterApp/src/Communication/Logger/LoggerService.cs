using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.LoggerService;
using Autofac;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Logger
{
    /// <summary>
    /// The app's logger service: a read-out switches the dispatcher to the logger context, so the
    /// next tag contact runs it; a reset returns the dispatcher to the plain read.
    /// </summary>
    public class LoggerService : AbstractLoggerService
    {
        private readonly INfcDataDispatcher _dispatcher;
        private readonly ILifetimeScope _scope;

        public LoggerService(INfcDataDispatcher dispatcher, ILifetimeScope scope, IMvxMessenger messenger, ICurrentDevice currentDevice)
            : base(messenger, currentDevice)
        {
            _dispatcher = dispatcher;
            _scope = scope;
        }

        public override void RequestLoggerReadOut()
        {
            // The context is made now, so its first state is subscribed before the request is
            // published.
            _dispatcher.SetContext(_scope.Resolve<LoggerContext>());
        }

        public override void ResetLogger()
        {
            _dispatcher.Reset(true);
        }
    }
}
