using AquaMaster.Core.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using AquaMaster.App.Logic.Presentation;
using Autofac;
using AquaMaster.Core.Communication.Infrastructure;

namespace AquaMaster.App {
	/// <summary>
	/// Main class for Application, subclass of MvvmCross Main Application class
	/// </summary>
	public class AquaMasterApplication : MvxApplication {
		#region Override Members

		/// <summary>
		/// Registers the start object before initializing NFC; the start screen is chosen later,
		/// when MvvmCross calls Start, so the NFC link is already initialized by then.
		/// </summary>
		public override void Initialize() {
			RegisterAppStart(new VeloxLauncher());
			Mvx.Resolve<INfcCommunicator>().Initialize();
		}

		#endregion

		/// <summary>
		/// Custom class for handling launching app on start
		/// </summary>
		public class VeloxLauncher : MvxNavigatingObject, IMvxAppStart {
			/// <summary>
			/// Terms screen is shown until Settings.ToCAgreed is true; the hint is ignored.
			/// </summary>
			public void Start(object hint = null) {
				if(!Settings.ToCAgreed) {
					ShowViewModel<TermsAndConditionsViewModel>();
				} else {
					ShowViewModel<SideMenuViewModel>();
				}
			}
		}
	}
}
