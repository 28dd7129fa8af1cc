/*
 * Code-behind for DiagView, an AmView whose constructor only loads its compiled XAML layout.
 */
using AquaMaster.Core.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DiagView : AmView
	{
		public DiagView()
		{
      InitializeComponent();
		}
	}
}
