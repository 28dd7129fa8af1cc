using Xamarin.Forms;

namespace AquaMaster.Core.Infrastructure
{
    /// <summary>
    /// A page that tells its AmViewModel when it appears and disappears.
    /// </summary>
    public class AmPage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as AmViewModel)?.OnViewAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as AmViewModel)?.OnViewDisappearing();
        }
    }
}
