/*
 * Code-behind for a reusable Xamarin.Forms view whose content is declared in paired XAML.
 */
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Views.Parts
{
    public partial class HeaderPartView : ContentView
    {
        public HeaderPartView()
        {
            // Builds the XAML-declared elements; named elements are null until this runs.
            this.InitializeComponent();
        }
    }
}
