/*
 * Page whose constructor only builds the controls declared in its XAML markup.
 */
using Xamarin.Forms;
using AquaMaster.Core.Infrastructure;

namespace AquaMaster.App.Visuals.Pages
{
    public partial class EditConfigPage : AmPage
    {
        public EditConfigPage()
        {
            InitializeComponent();
        }
    }
}
