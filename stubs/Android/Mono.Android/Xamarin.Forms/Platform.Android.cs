// Stands in for Xamarin.Forms.Platform.Android (FormsAppCompatActivity, ViewRenderer, ElementChangedEventArgs,
// AppCompat.MasterDetailPageRenderer): the activity runs the Forms application's lifecycle and page events as the
// Android platform does; renderers hold their native view, nothing is drawn.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using global::Android.App;
using global::Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The activity that hosts a Forms application: start, sleep and resume go to the application; its MainPage
    /// appears once the activity is resumed, and a new MainPage replaces the old one; every page in it is platform-enabled.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private static readonly ConditionalWeakTable<Page, Page> FollowedContainers = new ConditionalWeakTable<Page, Page>();
        private Application _application;
        private Page _shownPage;
        private bool _activityStarted;
        private bool _applicationStarted;
        private bool _resumed;
        private bool _paused;

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.DescendantAdded += (s, e) => EnablePlatform(e.Element);
            EnablePlatform(application.MainPage);
            StartApplication();
            if (_resumed)
                ShowMainPage();
        }

        protected override void OnStart()
        {
            base.OnStart();
            _activityStarted = true;
            StartApplication();
        }

        protected override void OnResume()
        {
            base.OnResume();
            _resumed = true;
            if (_paused)
            {
                _paused = false;
                _application?.SendResume();
            }
            ShowMainPage();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _resumed = false;
            _paused = true;
            _application?.SendSleep();
        }

        /// <summary>An open dialog is canceled first; then the top modal page, an open side drawer or the MainPage handles the key; else the activity finishes.</summary>
        public override void OnBackPressed()
        {
            var dialog = AlertDialog.Showing.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                    dialog.Cancel();
                return;
            }
            var mainPage = _application?.MainPage;
            var modal = mainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    mainPage.Navigation.PopModalAsync();
                return;
            }
            // An open side drawer (Android's DrawerLayout) takes the key first and closes.
            if (((mainPage as NavigationPage)?.CurrentPage ?? mainPage) is FlyoutPage drawer && drawer.IsPresented)
            {
                drawer.IsPresented = false;
                return;
            }
            if (mainPage != null && mainPage.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        private void StartApplication()
        {
            if (_application == null || !_activityStarted || _applicationStarted)
                return;
            _applicationStarted = true;
            _application.SendStart();
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Application.MainPage))
                return;
            // The containers of a new MainPage are followed at once, so an Appearing sent before resume reaches their pages.
            EnablePlatform(_application.MainPage);
            if (_resumed)
                ShowMainPage();
        }

        private void ShowMainPage()
        {
            var page = _application?.MainPage;
            if (page == _shownPage)
                return;
            _shownPage?.SendDisappearing();
            _shownPage = page;
            EnablePlatform(page);
            page?.SendAppearing();
        }

        /// <summary>As the renderers do: the element and all in it are platform-enabled; page containers pass appearing on.</summary>
        private static void EnablePlatform(Element element)
        {
            if (element == null)
                return;
            foreach (var visual in new[] { element }.Concat(element.Descendants()).OfType<VisualElement>())
            {
                visual.IsPlatformEnabled = true;
                if ((visual is FlyoutPage || visual is NavigationPage) && !FollowedContainers.TryGetValue((Page)visual, out _))
                    FollowContainer((Page)visual);
            }
        }

        /// <summary>
        /// The pages a container shows (a flyout page's flyout and detail, a navigation page's current page) appear and
        /// disappear with it; while it shows, a new detail or current page (push, pop) replaces the old one.
        /// </summary>
        private static void FollowContainer(Page container)
        {
            FollowedContainers.Add(container, container);
            var flyoutPage = container as FlyoutPage;
            var shownProperty = flyoutPage != null ? nameof(FlyoutPage.Detail) : nameof(NavigationPage.CurrentPage);
            Func<Page> shownPage = () => flyoutPage != null ? flyoutPage.Detail : ((NavigationPage)container).CurrentPage;
            var shown = false;
            container.Appearing += (s, e) =>
            {
                shown = true;
                flyoutPage?.Flyout?.SendAppearing();
                shownPage()?.SendAppearing();
            };
            container.Disappearing += (s, e) =>
            {
                shown = false;
                flyoutPage?.Flyout?.SendDisappearing();
                shownPage()?.SendDisappearing();
            };
            container.PropertyChanging += (s, e) =>
            {
                if (shown && e.PropertyName == shownProperty)
                    shownPage()?.SendDisappearing();
            };
            container.PropertyChanged += (s, e) =>
            {
                if (shown && e.PropertyName == shownProperty)
                    shownPage()?.SendAppearing();
            };
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>Shows a Forms view as a native view (Control); SetElement binds it to the Forms element.</summary>
    public class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup
        where TView : View where TNativeView : global::Android.Views.View
    {
        [Obsolete("Use ViewRenderer(Context)")]
        public ViewRenderer() : this(Forms.Context)
        {
        }

        public ViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public void SetElement(TView element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>The drawer that shows a MasterDetailPage; its first child is the detail's container.</summary>
    public class MasterDetailPageRenderer : global::Android.Views.ViewGroup
    {
        public MasterDetailPageRenderer(global::Android.Content.Context context) : base(context)
        {
        }
    }
}
