/*
 * Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Views.Parts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FooterPartView : ContentView
	{
		public FooterPartView ()
		{
			// Builds the controls declared in the paired XAML.
			InitializeComponent ();
		}
	}
}
