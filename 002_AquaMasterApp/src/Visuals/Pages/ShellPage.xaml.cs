/*
 * Code-behind for a page whose content is declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Pages
{
	public partial class ShellPage : AquaMaster.Core.Infrastructure.AmPage
	{
		public ShellPage()
		{
			// Loads the XAML markup; named elements are null before this call.
			InitializeComponent();
		}
	}
}
