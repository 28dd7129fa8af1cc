/*
 * Partial page class whose constructor builds the interface declared in its XAML markup.
 */
namespace AquaMaster.App.Visuals.Pages{using Xamarin.Forms.Xaml;
using Xamarin.Forms;
public partial class TemplateDetailsPage : global::AquaMaster.Core.Infrastructure.AmPage {
    public TemplateDetailsPage ()
    {
        InitializeComponent ();
    }
    }
}
