using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Views.Parts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PinPartView : ContentView
	{
		/// <summary>
		/// The PIN overlay of the shell; its BindingContext is the shell's PinViewModel, which
		/// checks each PIN typed into the entry.
		/// </summary>
		public PinPartView ()
		{
			InitializeComponent ();
		}
	}
}
