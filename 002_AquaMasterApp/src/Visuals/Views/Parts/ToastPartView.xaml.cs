/*
 * Code-behind for a Xamarin.Forms content view whose layout comes entirely from its paired XAML
 * markup.
 */
using Xamarin.Forms;

using AquaMaster.Core;
using AquaMaster.Core.Trans;
using AquaMaster.Core.Visuals;
using AquaMaster.Core.Visuals.Views;

using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Visuals.Views.Parts {
	public partial class ToastPartView : ContentView {
		public ToastPartView() {
			// Builds the children declared in XAML; they don't exist until this call runs.
			InitializeComponent();
		}
	}
}
