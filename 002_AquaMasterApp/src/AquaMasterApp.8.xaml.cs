using AquaMaster.App.Visuals.Controls;
using AquaMaster.App.Visuals.Helpers;
using AquaMaster.Core.Controls;
using Xamarin.Forms;

namespace AquaMaster.App {

    public partial class AquaMasterApp : global::Xamarin.Forms.Application {

        private sealed partial class j {

            /// <summary>
            /// Builds a new visual tree on every call, so no row shares views with another.
            /// </summary>
            internal object LoadDataTemplate() {
                var header = new BorderedAbsoluteLayout {
                    BackgroundColor = FromResources<Color>("FrameBorderColor"),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = (double)new OnPlatform<double> { Android = 75, WinPhone = 75, iOS = 50 }
                };
                header.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValueText", converter: FromResources<IValueConverter>("Ivvc")));

                var background = new FillingFrame {
                    BackgroundColor = FromResources<Color>("MainBackgroundColor")
                };
                // Children draw in the order they are added, so the background must come first to
                // sit behind the labels and icons.
                header.Children.Add(background);

                var title = new Label { Style = FromResources<Style>("BigWhiteHeaderStyle") };
                Place(title, 0.1, 0.2);
                title.SetBinding(Label.TextProperty, "Title");
                header.Children.Add(title);

                var value = new Label { Style = FromResources<Style>("SmallBlueValueStyle") };
                Place(value, 0.1, 0.9);
                value.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: FromResources<IValueConverter>("Emc")));
                value.SetBinding(Label.TextProperty, new Binding("ValueText", converter: FromResources<IValueConverter>("DeviceNameToShorterStringConverter")));
                header.Children.Add(value);

                var editedValue = new Label { Style = FromResources<Style>("SmallRedValueStyle") };
                Place(editedValue, 0.5, 0.9);
                editedValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: FromResources<IValueConverter>("Emc")));
                editedValue.SetBinding(Label.TextProperty, new Binding("ValueText", converter: FromResources<IValueConverter>("DeviceNameToShorterStringConverter")));
                header.Children.Add(editedValue);

                var buttons = new StackLayout {
                    HorizontalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal
                };
                Place(buttons, 0.9, 0.2);
                buttons.Children.Add(CreateIcon("ic_edit.png", new Binding("IsEditMode", converter: FromResources<IValueConverter>("Emc")), "StartEditConfigValueCommand"));
                buttons.Children.Add(CreateIcon("ic_save.png", new Binding("IsEditMode"), "SaveEditConfigValueCommand"));
                buttons.Children.Add(CreateIcon("ic_delete.png", new Binding("ValueText", converter: FromResources<IValueConverter>("Sne")), "ClearEditConfigValueCommand"));
                buttons.Children.Add(CreateIcon("ic_undo.png", new Binding("IsEditMode"), "CancelEditConfigValueCommand"));
                header.Children.Add(buttons);

                // Header and picker share the grid's single cell. The picker's end alignment keeps
                // it at the bottom, below the header.
                var grid = new Grid();
                grid.Children.Add(header);

                var picker = new BoundPicker {
                    Margin = new Thickness(20, 0),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                // The picker's paths go through PresentationItem, unlike the header's, which bind
                // directly on the context.
                picker.SetBinding(VisualElement.IsVisibleProperty, "PresentationItem.IsEditMode");
                picker.SetBinding(BoundPicker.ItemsSourceProperty, "PresentationItem.NominalValue.PossibleValues");
                picker.SetBinding(BoundPicker.SelectedItemProperty, "PresentationItem.Selected");
                grid.Children.Add(picker);

                return grid;
            }

            /// <summary>
            /// Builds one tappable icon. The command path is resolved against the icon's inherited
            /// binding context, so each icon invokes the command of its own row's item.
            /// </summary>
            private static NativeImage CreateIcon(string source, BindingBase visibility, string commandPath) {
                var icon = new NativeImage();
                icon.SetBinding(VisualElement.IsVisibleProperty, visibility);
                icon.Source = ImageSource.FromFile(source);
                // A single tap triggers the command.
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                icon.GestureRecognizers.Add(tap);
                return icon;
            }

            /// <summary>
            /// Position is proportional and size is automatic. With PositionProportional, x is a
            /// fraction of the free space, not of the full width: in a 400-wide header, a 100-wide
            /// view at x = 0.9 starts at 0.9 × (400 − 100) = 270, so 1.0 keeps it flush right and
            /// never overflows.
            /// </summary>
            private static void Place(View view, double x, double y) {
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.PositionProportional);
            }

            /// <summary>
            /// Throws if the key is absent or the resource has another type. The value is read
            /// once, when the row is built, so later edits to the dictionary do not reach rows that
            /// already exist. Application.Current must already be set.
            /// </summary>
            private static T FromResources<T>(string key) {
                return (T)Application.Current.Resources[key];
            }
        }
    }
}
