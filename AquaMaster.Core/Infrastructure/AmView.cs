using Xamarin.Forms;

namespace AquaMaster.Core.Infrastructure
{
    /// <summary>
    /// A view shown inside a page (the shell's tabs); whoever switches it in and out calls its
    /// view model's OnViewAppearing and OnViewDisappearing.
    /// </summary>
    public class AmView : ContentView
    {
    }
}
