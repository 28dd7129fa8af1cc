using AquaMaster.Core.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoggerPage : AmPage
	{
		/// <summary>
		/// The logger screen of LoggerViewModel: the range form until data arrives, then the data
		/// as chart or table.
		/// </summary>
		public LoggerPage()
		{
			InitializeComponent();
		}
	}
}
