/*
 * Xamarin.Forms page whose layout is defined in build-time-compiled XAML; it adds no logic of its
 * own.
 */
using AquaMaster.Core.Infrastructure;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Pages
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MailCsvAttachmentChoicePage : AmPage
	{
		public MailCsvAttachmentChoicePage ()
		{
			// Builds the controls declared in the XAML, so named elements are usable only after
			// this call.
			InitializeComponent ();
        }
    }
}
