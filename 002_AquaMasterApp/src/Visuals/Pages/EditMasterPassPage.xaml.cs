/*
 * Page code-behind whose content is declared in its XAML markup.
 */
using AquaMaster.Core.Infrastructure;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Pages
{
	public partial class EditMasterPassPage : AmPage
	{
		public EditMasterPassPage()
		{
			// Builds the XAML-declared controls before the page is used.
			InitializeComponent();
		}
	}
}
