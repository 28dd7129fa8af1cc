// Stands in for MvvmCross 5's Xamarin.Forms presenter (MvvmCross.Forms.Presenters.MvxFormsPagePresenter): the
// IMvxViewDispatcher that the start registers. It shows the page XxxPage for XxxViewModel on the app's
// NavigationPage, removes pages for Close and close hints, and sends Appearing/Disappearing when that
// NavigationPage's current page changes.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public class MvxFormsPagePresenter : IMvxViewDispatcher
    {
        private static readonly ConcurrentDictionary<Type, Type> PageTypes = new ConcurrentDictionary<Type, Type>();

        private readonly IMvxViewModelLoader _loader;

        public MvxFormsPagePresenter(IMvxViewModelLoader loader)
        {
            _loader = loader;
        }

        /// <summary>The app's navigation page (Application.Current.MainPage), or null while there is none.</summary>
        public NavigationPage NavigationPage => Application.Current?.MainPage as NavigationPage;

        public virtual bool ShowViewModel(MvxViewModelRequest request)
        {
            var pageType = FindPageType(request.ViewModelType);
            OnMainThread(() =>
            {
                var viewModel = _loader.LoadViewModel(request, null);
                var page = (Page)Activator.CreateInstance(pageType, true);
                page.BindingContext = viewModel;
                Push(page);
            });
            return true;
        }

        public virtual bool ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint close)
            {
                OnMainThread(() => RemovePage(close.ViewModelToClose));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes the page whose BindingContext is viewModel off the navigation stack: popped when it is on top, removed
        /// otherwise. The last page is left in place.
        /// </summary>
        public bool RemovePage(object viewModel)
        {
            var navigation = NavigationPage;
            var stack = navigation?.Navigation.NavigationStack;
            var page = stack?.LastOrDefault(p => p.BindingContext == viewModel);
            if (page == null || stack.Count < 2)
                return false;
            if (page == navigation.CurrentPage)
                Check(navigation.PopAsync(false));
            else
                navigation.Navigation.RemovePage(page);
            return true;
        }

        private static void Push(Page page)
        {
            var application = Application.Current ?? throw new InvalidOperationException("No Xamarin.Forms Application is loaded.");
            if (application.MainPage is NavigationPage navigation)
            {
                Check(navigation.PushAsync(page, false));
                return;
            }
            navigation = new NavigationPage(page);
            // As a platform renderer does: the page that becomes current appears, the one it covers disappears.
            var shown = navigation.CurrentPage;
            navigation.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(NavigationPage.CurrentPage) || navigation.CurrentPage == shown)
                    return;
                shown?.SendDisappearing();
                shown = navigation.CurrentPage;
                shown?.SendAppearing();
            };
            application.MainPage = navigation;
            navigation.SendAppearing();
        }

        private static Type FindPageType(Type viewModelType)
        {
            return PageTypes.GetOrAdd(viewModelType, vmType =>
            {
                var name = vmType.Name;
                if (name.EndsWith("ViewModel", StringComparison.Ordinal))
                    name = name.Substring(0, name.Length - "ViewModel".Length);
                name += "Page";
                var assemblies = new[] { vmType.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != vmType.Assembly));
                foreach (var assembly in assemblies)
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    var found = types.FirstOrDefault(t => t.Name == name && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract);
                    if (found != null)
                        return found;
                }
                throw new InvalidOperationException($"No page {name} found for {vmType.FullName}");
            });
        }

        private static void OnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }

        // Without a renderer the navigation tasks finish at once; a failure is thrown here, not lost.
        private static void Check(Task task)
        {
            if (task.IsFaulted)
                task.GetAwaiter().GetResult();
        }
    }
}
