using System.CodeDom.Compiler;
using AquaMasterCommon;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace AquaMaster.App.Visuals.Pages{
using AquaMaster.Core.Infrastructure;
	using System.CodeDom.Compiler;
	
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("D:\\AquaMaster\\src\\AquaMaster.App\\Visuals\\Pages\\DevicesListPage.xaml")]
public partial class DevicesListPage : AmPage {
        
        [GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private AquaMasterCommon.IconSearchBar SearchBar1;
public DevicesListPage() {
            InitializeComponent();
        }
    }
}
