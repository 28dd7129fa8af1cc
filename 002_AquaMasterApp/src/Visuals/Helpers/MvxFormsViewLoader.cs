using System;
using System.Linq;
using System.Reflection;
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers
{
    /// <summary>
    /// Builds the view of a view model by name: XxxViewModel gets the ContentView XxxView of this
    /// assembly (for the shell tabs: ProcessValuesView, ConfigView, DiagView).
    /// </summary>
    public class MvxFormsViewLoader : IMvxFormsContentViewLoader
    {
        public ContentView LoadContentView(MvxViewModelRequest request)
        {
            var viewModelName = request.ViewModelType.Name;
            var viewName = viewModelName.Substring(0, viewModelName.Length - "ViewModel".Length) + "View";
            var viewType = typeof(MvxFormsViewLoader).GetTypeInfo().Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == viewName && typeof(ContentView).IsAssignableFrom(t));
            if (viewType == null)
            {
                throw new InvalidOperationException($"No view {viewName} for {viewModelName}");
            }

            return (ContentView)Activator.CreateInstance(viewType);
        }
    }
}
