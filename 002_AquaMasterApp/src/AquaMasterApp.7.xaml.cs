using Autofac;
using AquaMaster.App.Services;
using AquaMaster.App.ViewModels;
using AquaMaster.App.Views;
using AquaMasterCommon.Storage;
using AquaMasterCommon.Lng;
using AquaMasterCommon.Log;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using System;
using System.Reflection;
using Xamarin.Forms;
using AquaMasterCommon;
using AquaMasterCommon.Bluetooth;
using AquaMasterCommon.Testing.Fake;
using Plugin.DeviceInfo;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App
{
	public partial class AquaMasterApp : Application
	{
		public AquaMasterApp ()
		{
			InitializeComponent ();
			// The resource value must be exactly "True" (ordinal, case-sensitive) to switch to
			// 12-hour display; any other value leaves the default. A null result would throw here,
			// before the container exists.
			string is12Hour = ResourceService.GetLngStr ("sz_12hours");
			if (is12Hour.CompareTo ("True") == 0) {
				DatetimeHelper.Is12hour = true;
			}
			// The container must be built before LaunchApp, which relies on resolved services.
			SetupIoc ();
            LaunchApp();
		}

		protected override void OnStart ()
		{
			hasSaveBeforeDone = true;

			// Handle when your app starts
			AquaMasterCommon.Log.LogHelper.LogAppEvent(AquaMasterCommon.Log.LogHelper.LogEvent.start_app);
		}

		protected override void OnSleep ()
		{
            // Handle when your app sleeps
            SaveDataBeforeSleep();
			AquaMasterCommon.Log.LogHelper.LogAppEvent(AquaMasterCommon.Log.LogHelper.LogEvent.end_app);
        }

        protected override void OnResume ()
		{
			// Handle when your app resumes
			AquaMasterCommon.Log.LogHelper.LogAppEvent(AquaMasterCommon.Log.LogHelper.LogEvent.start_app);

			// Resolves from the container built in SetupIoc; if that setup failed and was only
			// logged, this resolve has no container to draw from.
			Bootstrapper.Ioc.Resolve<BTDeviceModel>().SaveDeviceStatus();

			OpenSettingsThenChart();
		}


		void SetupIoc()
		{
			try
			{
				ContainerBuilder builder = new ContainerBuilder();
				builder.RegisterType<AppInfoService>().As<IAppInfoService>().SingleInstance();
				builder.RegisterType<ToastService>().As<IToastService>().SingleInstance();
				// Trace messages from MvvmCross are kept in memory in CoreInfo.ArrayTraceMessages
				// rather than written out.
				builder.RegisterInstance(new Mvx.Trace((z, x, c) => CoreInfo.ArrayTraceMessages.Add(x))).As<IMvxTrace>().SingleInstance();
                // Platform services come from the Xamarin DependencyService, so each platform
                // project must supply them before this runs.
                builder.RegisterInstance(DependencyService.Get<IAppFilesHelper>()).As<IAppFilesHelper>().SingleInstance();
                builder.RegisterInstance(DependencyService.Get<IDevices>()).As<IDevices>().SingleInstance();
                builder.RegisterInstance(DependencyService.Get<ILogWriter>()).As<ILogWriter>().SingleInstance();
				builder.RegisterInstance<IDevice>(new FakeDevice()).As<IDevice>().SingleInstance();

				builder.RegisterType<CtcLocalSettingsCollection>().SingleInstance();
				builder.RegisterType<CtcLocalSettingsModule>();
				builder.RegisterType<ApplicationSettingsManager>().SingleInstance();
				builder.RegisterType<ApplicationSettingsModule>();
                builder.RegisterType<FlashLogManager>().SingleInstance();
				builder.RegisterType<GroundDepthModel>().SingleInstance();
				builder.RegisterType<LiveEventDataModel>().SingleInstance();
				builder.RegisterInstance(new CommandListModel()).SingleInstance();
				builder.RegisterInstance(new TimeoutModel()).SingleInstance();
				builder.RegisterType<MessageService>().As<IMessageService>().SingleInstance();
                builder.RegisterInstance(new AlarmModel()).SingleInstance();
                builder.RegisterType<BTDeviceModel>().SingleInstance();
                builder.RegisterInstance(new DiveSampleFileOperator()).As<IDiveSampleFileOperator>();

                builder.RegisterType<LanguageLoader>().SingleInstance();
				// Any constructor taking a plain string receives this language folder path.
				builder.RegisterInstance<string>("./Language").As<string>();

				//切换环境
				builder.RegisterInstance(MFAquaEnvManager.CurrentMode).As<MFEnv>();

				//APP级别相关的Configure
				ApplicationConfiguration appConfig = new ApplicationConfiguration();
                builder.RegisterInstance(appConfig).As<ApplicationConfiguration>().SingleInstance();

				//Register All ViewModels
				var appAssembly = GetType().GetTypeInfo().Assembly;
				var appTypes = appAssembly.DefinedTypes.ToArray();
				// Every concrete view model in this assembly is registered as a singleton, so each
				// screen reuses one instance for the app's lifetime; abstract bases are skipped
				// because they cannot be constructed.
				foreach (var appType in appTypes.Where(a => (a.IsSubclassOf(typeof(MvxViewModel)) || a.IsSubclassOf(typeof(AquaMasterViewModel))) && !a.IsAbstract))
				{
					builder.RegisterType(appType.AsType()).AsSelf().SingleInstance();
				}

				Bootstrapper.SetContainer(builder.Build());
			}
			catch (Exception ex)
			{
				LogHelper.LogError(ex);
			}
        }
	}
}
