/*
 * Builds the PIN-editing page from its markup and focuses the PIN entry whenever the view appears.
 */
using System;
using Xamarin.Forms;
using AquaMaster.Core.Infrastructure;

namespace AquaMaster.App.Visuals.Pages
{
    public partial class EditPinPage : AmPage
    {
        public EditPinPage()
        {
            // Creates EditPinEntry, which the appearing handler needs.
            InitializeComponent();
        }

        private void EditPinView_OnAppearing(object sender, EventArgs e)
        {
            EditPinEntry.Focus();
        }
    }
}
