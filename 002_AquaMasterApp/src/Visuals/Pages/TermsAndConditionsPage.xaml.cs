/*
 * Code-behind for a XAML page compiled at build time, adding nothing beyond loading its markup.
 */
using AquaMaster.Core.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionsPage : AmPage
    {
        public TermsAndConditionsPage()
        {
            // Builds the controls declared in this page's XAML, so it must run before they are
            // used.
            InitializeComponent();
        }
    }
}
