/*
 * Page derived from AmPage whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AquaMaster.Core.Infrastructure;

namespace AquaMaster.App.Visuals.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : AmPage
	{
		public SettingsPage()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
