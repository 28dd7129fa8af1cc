/*
 * Defines how to turn an MvvmCross view-model request into a Xamarin.Forms ContentView.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers
{
    public interface IMvxFormsContentViewLoader
    {
        ContentView LoadContentView(MvxViewModelRequest request);
    }
}
