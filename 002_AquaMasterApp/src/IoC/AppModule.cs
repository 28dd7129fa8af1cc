/*
 * Sets the app's version number when the module loads, then registers the app's view models, its
 * shared services and its communication contexts with Autofac.
 */
using System.Reflection;
using AquaMaster.App.Communication;
using AquaMaster.App.Communication.FirmwareUpload;
using AquaMaster.App.Communication.Handshake;
using AquaMaster.App.Communication.Logger;
using AquaMaster.App.Communication.Recovery;
using AquaMaster.App.Logic;
using AquaMaster.App.Services.Language;
using AquaMaster.App.Services.ConfigTemplateRepository;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.Language;
using AquaMaster.Core.Services.LoggerService;
using Autofac;
using MvvmCross.Core.ViewModels;

namespace AquaMaster.App.IoC
{
    public class AppModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            VersionNumber.VersionNum = "1.5.13";

            // Every type in the app assembly assignable to MvxViewModel is registered as itself
            // and as both view model abstractions, with a new instance per resolve.
            builder.RegisterAssemblyTypes(typeof(AquaMasterApplication).GetTypeInfo().Assembly).AssignableTo<MvxViewModel>()
                .As<IMvxViewModel, MvxViewModel>().AsSelf();

            // These five registrations are single instances, so every consumer shares one
            // translator, dispatcher, events dealer, template repository and logger.
            builder.RegisterType<Translator>().As<ITranslator>().SingleInstance();
            builder.RegisterType<NfcDataDispatcher>().As<INfcDataDispatcher>().SingleInstance();
            builder.RegisterType<DeviceEventsDealer>().SingleInstance();
            builder.RegisterType<ConfigTemplateRepository>().As<IConfigTemplateRepository>().SingleInstance();
            builder.RegisterType<LoggerService>().As<ILoggerService>().SingleInstance();

            // The contexts have no SingleInstance, so each resolve yields a fresh one.
            builder.RegisterType<FirmwareUploadContext>().AsSelf();
            builder.RegisterType<HandshakeContext>().AsSelf();
            builder.RegisterType<LoggerContext>().AsSelf();
            builder.RegisterType<ClearLoggerContext>().AsSelf();
            builder.RegisterType<RecoveryContext>().AsSelf();

        }
    }
}
