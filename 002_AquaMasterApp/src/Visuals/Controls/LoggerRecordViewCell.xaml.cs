/*
 * Code-behind for a list cell whose layout is compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoggerRecordViewCell : ViewCell
	{
		public LoggerRecordViewCell()
		{
			// Loads the XAML-declared views; without this call the cell shows nothing.
			this.InitializeComponent();
		}
	}
}
