using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers
{
    /// <summary>
    /// A picker bound to its list and its selection through ItemsSource and SelectedItem.
    /// </summary>
    public class BoundPicker : Picker
    {
    }
}
