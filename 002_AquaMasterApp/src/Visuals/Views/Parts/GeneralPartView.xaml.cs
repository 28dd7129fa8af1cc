/*
 * Xamarin.Forms content view whose layout is declared in XAML.
 */
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Views.Parts
{
    public partial class GeneralPartView : ContentView
    {
        public GeneralPartView()
        {
            // Loads the XAML-declared child elements into this view.
            InitializeComponent();
        }
    }
}
