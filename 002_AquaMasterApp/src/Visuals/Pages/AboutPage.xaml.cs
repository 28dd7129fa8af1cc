/*
 * Code-behind for a XAML-defined AmPage whose markup is compiled at build time.
 */
using AquaMaster.Core;
using AquaMaster.Core.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AquaMaster.Core.Controls;

namespace AquaMaster.App.Visuals.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : AmPage
	{
		public AboutPage()
		{
			// Builds the controls declared in the paired XAML; named elements stay null before
			// this call.
			InitializeComponent();
		}
	}
}
