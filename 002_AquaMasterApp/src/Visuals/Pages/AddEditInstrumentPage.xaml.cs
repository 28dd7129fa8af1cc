/*
 * Blanks the password entry when it gains focus and puts the earlier text back on losing focus if
 * nothing new was typed, so the text is only restored after a focus event has saved it.
 */
using AquaMaster.Core.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditInstrumentPage : AmPage
    {
        public string EntryText { get; set; }

        public AddEditInstrumentPage()
        {
            InitializeComponent();
        }
        
        private void EntryPassword_OnFocused(object sender, FocusEventArgs e)
        {
            // Saved before clearing, since clearing first would lose it.
            EntryText = EntryPassword.Text;
            EntryPassword.Text = "";
        }
        private void EntryPassword_OnUnfocused(object sender, FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(EntryText))
            {
                // Only an untouched, emptied field is restored; newly typed text is kept.
                if (EntryPassword.Text == "")
                {
                    EntryPassword.Text = EntryText;
                }
            }
        }
    }
}
