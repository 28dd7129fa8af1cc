using Xamarin.Forms;
using AquaMaster.App.Visuals.Controls;
using AquaMaster.Core.Controls;

namespace AquaMaster.App
{
    public partial class AquaMasterApp : Application
    {
        private sealed partial class DateTimeConfigItemTemplate
        {
            /// <summary>
            /// Builds one list row: title, current value, pending value, inline editor and a
            /// right-aligned icon strip. Children are added in order, so later ones draw on top of
            /// earlier ones.
            /// </summary>
            internal object LoadDataTemplate()
            {
                BorderedAbsoluteLayout borderedAbsoluteLayout = new BorderedAbsoluteLayout();
                borderedAbsoluteLayout.BackgroundColor = (Color)GetResource("FrameBorderColor");
                // The whole row's visibility follows ValueText through "Ivvc", so a row may be
                // hidden by its value alone.
                borderedAbsoluteLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValueText", converter: (IValueConverter)GetResource("Ivvc")));
                // The row height is fixed per platform, so the proportional bounds below scale
                // against 75 on Android and WinPhone and 50 on iOS.
                borderedAbsoluteLayout.HeightRequest = new OnPlatform<double> {
                    Android = 75,
                    WinPhone = 75,
                    iOS = 50
                };

                FillingFrame fillingFrame = new FillingFrame();
                fillingFrame.BackgroundColor = (Color)GetResource("MainBackgroundColor");
                // The filling frame is added first so it sits beneath every other child.
                borderedAbsoluteLayout.Children.Add(fillingFrame);

                Label label = new Label();
                // With PositionProportional, only x and y are fractions; the -1 width and height
                // leave the label at its own size.
                label.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.1, 0.2, -1, -1));
                label.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
                label.Style = (Style)GetResource("BigWhiteHeaderStyle");
                label.SetBinding(Label.TextProperty, new Binding("ItemTitle"));
                borderedAbsoluteLayout.Children.Add(label);

                Label label1 = new Label();
                label1.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.1, 0.9, -1, -1));
                label1.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
                // "Emc" is applied here to IsEditMode, while the editor, save and undo icons bind
                // IsEditMode directly. The two groups are meant to be shown one at a time, so both
                // must use the same flag.
                label1.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.IsEditMode", converter: (IValueConverter)GetResource("Emc")));
                label1.Style = (Style)GetResource("SmallBlueValueStyle");
                label1.SetBinding(Label.TextProperty, new Binding("PresentationItem.NominalDisplayText", converter: (IValueConverter)GetResource("DateTimeHexToStringConverter")));
                borderedAbsoluteLayout.Children.Add(label1);

                Label label2 = new Label();
                label2.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.5, 0.9, -1, -1));
                label2.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
                label2.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.IsEditMode", converter: (IValueConverter)GetResource("Emc")));
                label2.Style = (Style)GetResource("SmallRedValueStyle");
                label2.SetBinding(Label.TextProperty, new Binding("PresentationItem.NominalValue.DisplayEditedValue", converter: (IValueConverter)GetResource("DateTimeHexToStringConverter")));
                borderedAbsoluteLayout.Children.Add(label2);

                DateTimeControl dateTimeControl = new DateTimeControl();
                // With AbsoluteLayoutFlags.All, all four numbers are fractions of the row: the
                // editor starts at 10% across and spans 80% of the width and 40% of the height.
                // With a 75-unit row that is 30 units high.
                dateTimeControl.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.1, 0.5, 0.8, 0.4));
                dateTimeControl.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All);
                dateTimeControl.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.IsEditMode"));
                // Two-way, so edits in the control are written back to EditedTempValue through the
                // same converter in reverse. The bound value and the control value must round-trip
                // through "DateTimeHexConverter".
                dateTimeControl.SetBinding(DateTimeControl.ValueProperty, new Binding("PresentationItem.EditedTempValue", BindingMode.TwoWay, (IValueConverter)GetResource("DateTimeHexConverter")));
                borderedAbsoluteLayout.Children.Add(dateTimeControl);

                StackLayout stackLayout = new StackLayout();
                // The icon strip is placed near the right edge (x = 0.9), on the title's line (y =
                // 0.2). The stack is horizontal, so icons keep the order they are added in.
                stackLayout.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.9, 0.2, -1, -1));
                stackLayout.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
                stackLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                stackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                NativeImage nativeImage = new NativeImage();
                nativeImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.IsEditMode", converter: (IValueConverter)GetResource("Emc")));
                nativeImage.SetValue(Image.SourceProperty, (ImageSource)"ic_edit.png");
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PresentationItem.StartEditConfigValueCommand"));
                // A single tap is enough to run each bound command.
                tapGestureRecognizer.NumberOfTapsRequired = 1;
                nativeImage.GestureRecognizers.Add(tapGestureRecognizer);
                stackLayout.Children.Add(nativeImage);

                NativeImage nativeImage1 = new NativeImage();
                nativeImage1.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.IsEditMode"));
                nativeImage1.SetValue(Image.SourceProperty, (ImageSource)"ic_save.png");
                TapGestureRecognizer tapGestureRecognizer1 = new TapGestureRecognizer();
                tapGestureRecognizer1.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PresentationItem.SaveEditConfigValueCommand"));
                tapGestureRecognizer1.NumberOfTapsRequired = 1;
                nativeImage1.GestureRecognizers.Add(tapGestureRecognizer1);
                stackLayout.Children.Add(nativeImage1);

                NativeImage nativeImage2 = new NativeImage();
                // The clear icon is tied to the pending value through "Sne", not to edit mode, so
                // it can show whether or not the row is being edited.
                nativeImage2.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.NominalValue.DisplayEditedValue", converter: (IValueConverter)GetResource("Sne")));
                nativeImage2.SetValue(Image.SourceProperty, (ImageSource)"ic_delete.png");
                TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
                tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PresentationItem.ClearEditConfigValueCommand"));
                tapGestureRecognizer2.NumberOfTapsRequired = 1;
                nativeImage2.GestureRecognizers.Add(tapGestureRecognizer2);
                stackLayout.Children.Add(nativeImage2);

                NativeImage nativeImage3 = new NativeImage();
                nativeImage3.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.IsEditMode"));
                nativeImage3.SetValue(Image.SourceProperty, (ImageSource)"ic_undo.png");
                TapGestureRecognizer tapGestureRecognizer3 = new TapGestureRecognizer();
                tapGestureRecognizer3.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PresentationItem.CancelEditConfigValueCommand"));
                tapGestureRecognizer3.NumberOfTapsRequired = 1;
                nativeImage3.GestureRecognizers.Add(tapGestureRecognizer3);
                stackLayout.Children.Add(nativeImage3);

                borderedAbsoluteLayout.Children.Add(stackLayout);
                return borderedAbsoluteLayout;
            }

            /// <summary>
            /// Looks resources up in the application dictionary when called, so a missing key fails
            /// during template construction, not later in binding.
            /// </summary>
            private static object GetResource(string key)
            {
                return Application.Current.Resources[key];
            }
        }
    }
}
