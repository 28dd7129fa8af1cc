using RalneBex.Core.Controls;
using RalneBex.Core.Extensions;
using RalneBex.Core.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RalneBex.App.Visuals.Pages
{
    public partial class DevicesListPage : AmPage
    {
        private sealed partial class af
        {
            /// <summary>
            /// Builds one list row: a ViewCell with three context actions and a framed row showing
            /// the device name and identifier between two icons. Each call returns a new cell, so
            /// no controls are shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell viewCell = new ViewCell();
                // Looked up by name so the menu commands can bind to the page's view model; the
                // row's own BindingContext is the device item. If no parent scope knows "View",
                // the binding source is null and the commands stay unbound.
                object view = FindReference("View");

                MenuItem menuItem = new MenuItem();
                menuItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.SelectCurrentDeviceCommand", source: view));
                // Select and Remove receive only the item's Id, while Edit receives the whole item
                // through the "." path, so the commands expect different parameter types.
                menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("Id"));
                menuItem.IsDestructive = false;
                menuItem.Text = Translate("Label.Common.Select");
                viewCell.ContextActions.Add(menuItem);

                MenuItem menuItem2 = new MenuItem();
                menuItem2.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.EditCommand", source: view));
                menuItem2.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                menuItem2.IsDestructive = false;
                menuItem2.Text = Translate("Label.Common.Edit");
                viewCell.ContextActions.Add(menuItem2);

                MenuItem menuItem3 = new MenuItem();
                menuItem3.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.RemoveCommand", source: view));
                menuItem3.SetBinding(MenuItem.CommandParameterProperty, new Binding("Id"));
                // Marks Remove as the destructive action, so platforms that style such items, for
                // example in red on iOS, show it differently from Select and Edit.
                menuItem3.IsDestructive = true;
                menuItem3.Text = Translate("Label.Common.Remove");
                viewCell.ContextActions.Add(menuItem3);

                Frame frameContent = new Frame();
                frameContent.BackgroundColor = Color.Transparent;
                frameContent.HorizontalOptions = LayoutOptions.FillAndExpand;

                StackLayout stackLayoutMain = new StackLayout();
                stackLayoutMain.Orientation = StackOrientation.Horizontal;

                NativeImage nativeImage = new NativeImage();
                nativeImage.Margin = new Thickness(0.0, 0.0, 5.0, 0.0);
                nativeImage.HorizontalOptions = LayoutOptions.Center;
                nativeImage.Source = "icon_settings_device.png";
                nativeImage.VerticalOptions = LayoutOptions.Center;
                stackLayoutMain.Children.Add(nativeImage);

                StackLayout stackLayoutContent = new StackLayout();
                stackLayoutContent.HorizontalOptions = LayoutOptions.FillAndExpand;

                Label labelDeviceName = new Label();
                labelDeviceName.Style = (Style)FindStaticResource("BigDimedWhiteBoldHeaderStyle");
                labelDeviceName.SetBinding(Label.TextProperty, new Binding("DeviceName"));
                labelDeviceName.VerticalOptions = LayoutOptions.CenterAndExpand;
                stackLayoutContent.Children.Add(labelDeviceName);

                Label labelId = new Label();
                labelId.Style = (Style)FindStaticResource("DimedWhiteValueSytle");
                labelId.SetBinding(Label.TextProperty, new Binding("DeviceId"));
                labelId.VerticalOptions = LayoutOptions.CenterAndExpand;
                stackLayoutContent.Children.Add(labelId);

                stackLayoutMain.Children.Add(stackLayoutContent);

                NativeImage imageCross = new NativeImage();
                imageCross.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);
                imageCross.HorizontalOptions = LayoutOptions.End;
                imageCross.Source = "ic_settings.png";
                imageCross.VerticalOptions = LayoutOptions.Center;
                stackLayoutMain.Children.Add(imageCross);

                frameContent.Content = stackLayoutMain;
                // The Frame is the cell's whole visual content; its transparent background lets
                // the page background show through each row.
                viewCell.View = (Xamarin.Forms.View)frameContent;
                return viewCell;
            }

            /// <summary>
            /// Searches the parents in the order held in parentValues and returns the first
            /// non-null match. Parents that are not bindable or have no name scope are skipped, and
            /// null is returned when nothing matches.
            /// </summary>
            private object FindReference(string name)
            {
                if (parentValues == null)
                {
                    return null;
                }

                foreach (object parent in parentValues)
                {
                    BindableObject bindable = parent as BindableObject;
                    if (bindable == null)
                    {
                        continue;
                    }

                    INameScope scope = NameScope.GetNameScope(bindable);
                    if (scope == null)
                    {
                        continue;
                    }

                    object found = scope.FindByName(name);
                    if (found != null)
                    {
                        return found;
                    }
                }

                return null;
            }

            /// <summary>
            /// Checks the parents' resource dictionaries before the application's, so a page-level
            /// style with the same key wins over the global one. A key found nowhere gives null,
            /// which the cast in LoadDataTemplate passes on as a null Style.
            /// </summary>
            private object FindStaticResource(string key)
            {
                object value;
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        VisualElement element = parent as VisualElement;
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }

                return null;
            }

            private static string Translate(string key)
            {
                TranslateExtension translateExtension = new TranslateExtension();
                translateExtension.Text = key;
                // ProvideValue is called with a null service provider, so the translation can only
                // depend on the key in Text.
                return (string)translateExtension.ProvideValue(null);
            }
        }
    }
}
