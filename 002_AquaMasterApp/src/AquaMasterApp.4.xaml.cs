using Xamarin.Forms.Xaml;

namespace AquaMaster.App
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AquaMasterApp : Xamarin.Forms.Application
	{
        /// <summary>
        /// Loads the shared layout and resources declared in XAML before any other use.
        /// </summary>
        public AquaMasterApp()
		{
			InitializeComponent();
		}
	}
}
