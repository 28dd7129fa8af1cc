/*
 * A collapsible view: setting Header or Expander places that view into its XAML placeholder, and
 * changing IsExpanded shows or hides the expander placeholder, swaps the open and closed icons,
 * and runs FeedDataCommand on opening or ReleaseDataCommand on closing. ToggleExpandCommand flips
 * IsExpanded on the view it is given, so every toggle goes through the same property-changed path.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Controls
{
    public partial class ExpandableView : ContentView
    {
        #region Properties

        #region Header Property
        /// <summary>
        /// The callback moves the new view straight into HeaderPlaceholder, so the placeholder
        /// always holds the current Header; setting null empties it.
        /// </summary>
        public static BindableProperty HeaderProperty = BindableProperty.Create(
            propertyName: "Header",
            returnType: typeof(View),
            declaringType: typeof(ExpandableView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((ExpandableView)bindable).HeaderPlaceholder.Content = (View)newValue;
            });

        public View Header
        {
            get { return (View)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        #endregion

        #region Expander Property
        public static BindableProperty ExpanderProperty = BindableProperty.Create(
            propertyName: "Expander",
            returnType: typeof(View),
            declaringType: typeof(ExpandableView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((ExpandableView)bindable).ExpanderPlaceholder.Content = (View)newValue;
            });

        public View Expander
        {
            get { return (View)GetValue(ExpanderProperty); }
            set { SetValue(ExpanderProperty, value); }
        }
        #endregion

        #region IsExpanded Property
        /// <summary>
        /// The callback runs only when the value actually changes, so a fresh view set to false
        /// runs nothing here and its icons stay as InitializeComponent left them.
        /// </summary>
        public static BindableProperty IsExpandedProperty = BindableProperty.Create(
            propertyName: "IsExpanded",
            returnType: typeof(bool),
            declaringType: typeof(ExpandableView),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var expandableView = ((ExpandableView)bindable);
                // Opening swaps the icons and runs FeedDataCommand before the placeholder is made
                // visible below, so data the command supplies synchronously is already in place
                // when the expander appears.
                if ((bool)newValue)
                {
                    expandableView.OpenedImage.IsVisible = true;
                    expandableView.ClosedImage.IsVisible = false;
                    if (expandableView.FeedDataCommand != null)
                    {
                        // The command gets a null parameter, and its CanExecute is not consulted.
                        expandableView.FeedDataCommand.Execute(null);
                    }
                }
                expandableView.ExpanderPlaceholder.IsVisible = (bool)newValue;
                // Closing hides the placeholder first, then swaps the icons and runs
                // ReleaseDataCommand, so the content is gone from view before its data is
                // released.
                if (!(bool)newValue)
                {
                    expandableView.ClosedImage.IsVisible = true;
                    expandableView.OpenedImage.IsVisible = false;
                    if (expandableView.ReleaseDataCommand != null)
                    {
                        expandableView.ReleaseDataCommand.Execute(null);
                    }
                }
            });

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
        #endregion

        #region ExpandCommand Property
        /// <summary>
        /// Set only in the constructor, so bindings see one command instance for the view's whole
        /// lifetime.
        /// </summary>
        public ICommand ToggleExpandCommand { get; private set; }

        /// <summary>
        /// Toggles whichever view arrives as the command parameter, which need not be this
        /// instance; going through the setter runs the IsExpanded callback.
        /// </summary>
        void DefaultToggleExpandAction(ExpandableView view)
        {
            view.IsExpanded = !view.IsExpanded;
        }
        #endregion

        #region FeedDataCommand Property
        /// <summary>
        /// No change callback: the command is read only when IsExpanded changes, so one bound later
        /// takes effect on the next toggle.
        /// </summary>
        public static BindableProperty FeedDataCommandProperty = BindableProperty.Create(
            propertyName: "FeedDataCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(ExpandableView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public ICommand FeedDataCommand
        {
            get { return (ICommand)GetValue(FeedDataCommandProperty); }
            set { SetValue(FeedDataCommandProperty, value); }
        }
        #endregion

        #region ReleaseDataCommand Property
        public static BindableProperty ReleaseDataCommandProperty = BindableProperty.Create(
            propertyName: "ReleaseDataCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(ExpandableView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public ICommand ReleaseDataCommand
        {
            get { return (ICommand)GetValue(ReleaseDataCommandProperty); }
            set { SetValue(ReleaseDataCommandProperty, value); }
        }
        #endregion

        #endregion
        public ExpandableView()
        {
            // Assigned before InitializeComponent, so the tap bindings find it (no change notification).
            ToggleExpandCommand = new Command<ExpandableView>(DefaultToggleExpandAction);
            InitializeComponent();

            // Set after InitializeComponent, because the two image elements exist only once the
            // XAML has loaded.
            OpenedImage.Source = "icon_list_open.png";
            ClosedImage.Source = "icon_list_close.png";
        }
    }
}
