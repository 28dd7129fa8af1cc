/*
 * Builds one Autofac container per process and hands it to Mvx, so constructor injection and
 * Mvx.Resolve share the same registrations. Each type registered here is SingleInstance, so every
 * resolution returns the same object. After the build, a few services are resolved at once so that
 * their messenger subscriptions exist before any event is published.
 */
using AqmAppsCommon.Droid;
using AquaMaster.App.IoC;
using AquaMaster.App.Logic;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.EventLogger;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DDFDevicesService;
using AquaMaster.Core.Services.DevicesRepository;
using AquaMaster.Core.Services.Language;
using AquaMaster.Core.Services.LoggerService;
using AquaMaster.Core.Services.OrientationService;
using AquaMasterCommon;
using Autofac;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Forms.Presenters;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Droid
{
    /// <summary>
    /// Builds the one container behind both constructor injection and Mvx.Resolve: the app's
    /// module, the Core services, the phone's services and the MvvmCross parts.
    /// </summary>
    public static class Setup
    {
        /// <summary>
        /// Null until the first Initialize; while it is set, later calls return at once.
        /// </summary>
        public static IContainer Container { get; private set; }

        public static void Initialize()
        {
            if (Container != null)
            {
                return;
            }

            var builder = new ContainerBuilder();
            // AppModule's registrations come first; in Autofac, a later registration for the same
            // service wins.
            builder.RegisterModule<AppModule>();

            // Core services.
            builder.RegisterType<CurrentDeviceService>().As<ICurrentDevice>().SingleInstance();
            builder.RegisterType<DeviceRepository>().As<IDeviceRepository>().SingleInstance();
            builder.RegisterType<DdfDevicesService>().As<IDDFDevicesService>().SingleInstance();
            builder.RegisterType<LanguageService>().As<ILanguageService>().SingleInstance();
            builder.RegisterType<MemoryEventLogger>().As<IEventLogger>().SingleInstance();
            builder.RegisterType<FileContentEncryptor>().As<IFileContentEncryptor>().SingleInstance();

            // The phone's services.
            builder.RegisterType<DroidPersistentStore>().As<IPersistentStore>().SingleInstance();
            builder.RegisterType<DroidMailService>().As<IMailService>().SingleInstance();
            builder.RegisterType<DroidFilePicker>().As<IFilePicker>().SingleInstance();
            builder.RegisterType<DroidUserNotifier>().As<IUserNotifier>().SingleInstance();
            builder.RegisterType<EventLoggerSaverDroid>().As<IEventLoggerSaver>().SingleInstance();
            // Also registered as itself, so MainActivity can resolve the concrete type to hand
            // over tags, and that same instance serves INfcCommunicator.
            builder.RegisterType<NfcDroidCommunicator>().AsSelf().As<INfcCommunicator>().SingleInstance();
            builder.RegisterType<DroidVibrator>().As<IVibrator>().SingleInstance();
            builder.RegisterType<DroidOrientationService>().As<IOrientationService>().SingleInstance();
            builder.RegisterType<MvxAndroidCurrentTopActivity>().As<IMvxAndroidCurrentTopActivity>().SingleInstance();

            // MvvmCross: messenger, view model loader and the presenter that shows the pages.
            builder.RegisterType<MvxMessengerHub>().As<IMvxMessenger>().SingleInstance();
            builder.RegisterType<MvxViewModelLoader>().As<IMvxViewModelLoader>().SingleInstance();
            // Also registered as itself; both registrations give the same presenter instance.
            builder.RegisterType<MvxFormsPagePresenter>().AsSelf().As<IMvxViewDispatcher>().SingleInstance();

            Container = builder.Build();
            // After this, the Mvx.Resolve calls in MainActivity are answered by this container.
            Mvx.SetContainer(Container);

            // These subscribe to the messenger when made, so they must exist from the start.
            Container.Resolve<DeviceEventsDealer>();
            Container.Resolve<ILoggerService>();
            // Creates the single DDF service instance here, once per process, after Mvx has the
            // container.
            Container.Resolve<IDDFDevicesService>().CopyDDFIfNotExists();
        }
    }
}
