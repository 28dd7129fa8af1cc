/*
 * Code-behind for a page whose layout is defined in XAML.
 */
using System.CodeDom.Compiler;
using AquaMaster.Core.Infrastructure;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Pages {
    public partial class TemplatesListPage : AmPage {
        public TemplatesListPage () {
            // Loads the XAML-defined controls before anything uses them.
            InitializeComponent ();
        }
    }
}
