/*
 * Code-behind for a page compiled from XAML at build time; its constructor only builds the
 * controls declared in markup.
 */
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SupportedDevicesPage
	{
		public SupportedDevicesPage()
		{
			InitializeComponent();
		}	
	}
}
