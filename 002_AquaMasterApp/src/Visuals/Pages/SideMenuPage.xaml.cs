/*
 * Side menu page that loads its XAML layout and hides the navigation bar.
 */
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Pages
{
    public partial class SideMenuPage : MasterDetailPage
	{
		public SideMenuPage ()
		{
			InitializeComponent ();
			// Suppresses the bar an enclosing NavigationPage would otherwise show.
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
