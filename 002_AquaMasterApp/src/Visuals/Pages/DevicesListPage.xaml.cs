using AquaMasterCommon;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace AquaMaster.App.Visuals.Pages{
using AquaMaster.Core.Infrastructure;
	
public partial class DevicesListPage : AmPage {
        
public DevicesListPage() {
            InitializeComponent();
        }
    }
}
