using AquaMaster.App.UI;
using AquaMaster.App.Visuals.Helpers;
using AquaMaster.Core.Controls;
using AquaMaster.Core.Extensions;
using AquaMasterCommon;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageButton = AquaMaster.App.Visuals.Controls.ImageButton;

namespace AquaMaster.App
{
    public partial class AquaMasterApp : Application
    {
        private sealed partial class r
        {
            /// <summary>
            /// Builds a fresh view tree on each call, so every instance gets its own controls,
            /// bindings and template selectors.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rootLayout = new StackLayout();
                // When IsAvailable is false the whole section is hidden, header and readings
                // together, not only the readings.
                rootLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailable"));

                // Header: title and logger button
                var headerGrid = new Grid { Margin = new Thickness(10, 20, 10, 0) };
                // An Auto title column leaves the star column with the remaining width, where the
                // button sits at its end edge.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var titleLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = (Style)Application.Current.Resources["BigWhiteBoldHeaderStyle"],
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                headerGrid.Children.Add(titleLabel);

                // Only Android and WinPhone are given an image, so any other platform gets no icon
                // on the button.
                var chartSource = new OnPlatform<ImageSource>
                {
                    Android = new FileImageSource { File = "ic_chart.png" },
                    WinPhone = new FileImageSource { File = "Assets/ic_chart.png" }
                };

                var loggerButton = new ImageButton
                {
                    BackgroundColor = (Color)Application.Current.Resources["MainThemeColor"],
                    BorderColor = Color.Transparent,
                    FontSize = (double)Application.Current.Resources["SmallFont"],
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(loggerButton, 1);
                loggerButton.SetBinding(Button.CommandProperty, new Binding("LoggerCommand"));
                loggerButton.SetValue(ImageButton.ImageTintColorProperty, Color.FromRgb(207, 245, 235));
                // The button shows only when the "Innvc" converter maps LoggerOption to true, so
                // logging can be hidden while the section stays visible.
                loggerButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("LoggerOption", converter: (IValueConverter)Application.Current.Resources["Innvc"]));
                loggerButton.SetValue(ImageButton.OrientationProperty, ImageOrientation.ImageToLeft);
                // ProvideValue is called with a null service provider, so the text is resolved
                // once at build time and is not refreshed if the language changes later.
                loggerButton.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Label.Common.Logger" }).ProvideValue(null);
                // The image is set through the Core ImageButton source property, while text, tint
                // and orientation go through the local ImageButton.
                loggerButton.SetValue(AquaMaster.Core.Controls.ImageButton.SourceProperty, (ImageSource)chartSource);
                headerGrid.Children.Add(loggerButton);

                rootLayout.Children.Add(headerGrid);

                // Items: progress bars on top, value-only items in two columns below
                var itemsGrid = new Grid { Margin = new Thickness(10, 5, 10, 10) };
                itemsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The star row takes whatever height the progress row leaves to the two value-only
                // lists.
                itemsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                itemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                itemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var progressBarRepeater = new GroupItemRepeater();
                Grid.SetRow(progressBarRepeater, 0);
                Grid.SetColumn(progressBarRepeater, 0);
                // Spanning both star columns gives the progress bars the full width above the two
                // value columns.
                Grid.SetColumnSpan(progressBarRepeater, 2);
                progressBarRepeater.SetBinding(RepeaterView<Item>.ItemsSourceProperty, new Binding("ProgressBarItems", BindingMode.OneWay));
                progressBarRepeater.SetValue(RepeaterView<Item>.ItemTemplateSelectorProperty, new GroupItemTemplateSelector());
                itemsGrid.Children.Add(progressBarRepeater);

                var leftValueOnlyRepeater = new GroupItemRepeater();
                Grid.SetRow(leftValueOnlyRepeater, 1);
                Grid.SetColumn(leftValueOnlyRepeater, 0);
                // The two value-only lists are bound separately, so the view model decides which
                // items go to each column.
                leftValueOnlyRepeater.SetBinding(RepeaterView<Item>.ItemsSourceProperty, new Binding("ValueOnlyItems1", BindingMode.OneWay));
                leftValueOnlyRepeater.SetValue(RepeaterView<Item>.ItemTemplateSelectorProperty, new GroupItemTemplateSelector());
                itemsGrid.Children.Add(leftValueOnlyRepeater);

                var rightValueOnlyRepeater = new GroupItemRepeater();
                Grid.SetRow(rightValueOnlyRepeater, 1);
                Grid.SetColumn(rightValueOnlyRepeater, 1);
                rightValueOnlyRepeater.SetBinding(RepeaterView<Item>.ItemsSourceProperty, new Binding("ValueOnlyItems2", BindingMode.OneWay));
                rightValueOnlyRepeater.SetValue(RepeaterView<Item>.ItemTemplateSelectorProperty, new GroupItemTemplateSelector());
                itemsGrid.Children.Add(rightValueOnlyRepeater);

                var itemsContainer = new Grid();
                itemsContainer.Children.Add(itemsGrid);

                rootLayout.Children.Add(itemsContainer);
                return rootLayout;
            }
        }
    }
}
