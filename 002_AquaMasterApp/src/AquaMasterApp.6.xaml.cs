using AquaMaster.App.Behaviors;
using AquaMaster.App.Visuals.Controls;
using AquaMaster.Core.Controls;
using Xamarin.Forms;

namespace AquaMaster.App
{
    public partial class AquaMasterApp : global::Xamarin.Forms.Application
    {
        private sealed partial class i
        {
            /// <summary>
            /// Builds one settings row: a grid holding the bordered row and, in the same cell, the
            /// input box. The row's bindings resolve against the row's item, so paths without a
            /// prefix read the row itself and "PresentationItem." paths read the item it wraps.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var resources = Application.Current.Resources;
                var grid = new Grid();

                var layout = new BorderedAbsoluteLayout();
                layout.BackgroundColor = (Color)resources["FrameBorderColor"];
                // The whole bordered row is hidden unless IsAvailableAndWithValue is true. The
                // input box sits outside this layout and follows its own binding.
                layout.SetBinding(VisualElement.IsVisibleProperty, "IsAvailableAndWithValue");
                // Android and Windows Phone rows are 75 units tall and iOS rows 50. Other
                // platforms get the default of 0.
                layout.HeightRequest = (double)new OnPlatform<double> { Android = 75, WinPhone = 75, iOS = 50 };

                var frame = new FillingFrame();
                frame.BackgroundColor = (Color)resources["MainBackgroundColor"];
                layout.Children.Add(frame);

                var titleLabel = new Label();
                // With PositionProportional, 0.1 and 0.2 place the title near the left edge and
                // top of the row. The values at 0.9 sit near the bottom and the icons near the
                // right.
                AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(0.1, 0.2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(titleLabel, AbsoluteLayoutFlags.PositionProportional);
                titleLabel.Style = (Style)resources["BigWhiteHeaderStyle"];
                titleLabel.SetBinding(Label.TextProperty, "Title");
                layout.Children.Add(titleLabel);

                var nominalLabel = new Label();
                AbsoluteLayout.SetLayoutBounds(nominalLabel, new Rectangle(0.1, 0.9, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(nominalLabel, AbsoluteLayoutFlags.PositionProportional);
                // The nominal label binds PresentationItem.IsEditMode, while the icons and the
                // input box bind IsEditMode on the row itself. The two flags can therefore differ.
                nominalLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.IsEditMode", converter: (IValueConverter)resources["Emc"]));
                nominalLabel.Style = (Style)resources["SmallBlueValueStyle"];
                nominalLabel.SetBinding(Label.TextProperty, new Binding("PresentationItem.NominalDisplayText", converter: (IValueConverter)resources["DeviceNameToShorterStringConverter"]));
                layout.Children.Add(nominalLabel);

                var editedLabel = new Label();
                AbsoluteLayout.SetLayoutBounds(editedLabel, new Rectangle(0.5, 0.9, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(editedLabel, AbsoluteLayoutFlags.PositionProportional);
                editedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PresentationItem.IsEditMode", converter: (IValueConverter)resources["Emc"]));
                editedLabel.Style = (Style)resources["SmallRedValueStyle"];
                editedLabel.SetBinding(Label.TextProperty, new Binding("PresentationItem.NominalValue.DisplayEditedValue", converter: (IValueConverter)resources["DeviceNameToShorterStringConverter"]));
                layout.Children.Add(editedLabel);

                var buttons = new StackLayout();
                AbsoluteLayout.SetLayoutBounds(buttons, new Rectangle(0.9, 0.2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(buttons, AbsoluteLayoutFlags.PositionProportional);
                buttons.HorizontalOptions = LayoutOptions.End;
                buttons.Orientation = StackOrientation.Horizontal;

                // The edit icon uses the same converter as the value labels. Save and undo bind
                // IsEditMode directly, so the icon shows in the state opposite to those two.
                var editImage = new NativeImage();
                editImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: (IValueConverter)resources["Emc"]));
                editImage.Source = "ic_edit.png";
                var editTap = new TapGestureRecognizer();
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, "StartEditConfigValueCommand");
                editTap.NumberOfTapsRequired = 1;
                editImage.GestureRecognizers.Add(editTap);
                buttons.Children.Add(editImage);

                var saveImage = new NativeImage();
                saveImage.SetBinding(VisualElement.IsVisibleProperty, "IsEditMode");
                saveImage.Source = "ic_save.png";
                var saveTap = new TapGestureRecognizer();
                saveTap.SetBinding(TapGestureRecognizer.CommandProperty, "SaveEditConfigValueCommand");
                saveTap.NumberOfTapsRequired = 1;
                saveImage.GestureRecognizers.Add(saveTap);
                buttons.Children.Add(saveImage);

                var deleteImage = new NativeImage();
                // The clear icon depends on EditedValueText through the "Sne" converter, not on
                // edit mode, so it can show outside edit mode.
                deleteImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("EditedValueText", converter: (IValueConverter)resources["Sne"]));
                deleteImage.Source = "ic_delete.png";
                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearEditConfigValueCommand");
                deleteTap.NumberOfTapsRequired = 1;
                deleteImage.GestureRecognizers.Add(deleteTap);
                buttons.Children.Add(deleteImage);

                var undoImage = new NativeImage();
                undoImage.SetBinding(VisualElement.IsVisibleProperty, "IsEditMode");
                undoImage.Source = "ic_undo.png";
                var undoTap = new TapGestureRecognizer();
                undoTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelEditConfigValueCommand");
                undoTap.NumberOfTapsRequired = 1;
                undoImage.GestureRecognizers.Add(undoTap);
                buttons.Children.Add(undoImage);

                layout.Children.Add(buttons);
                grid.Children.Add(layout);

                // The input box sits in the same grid cell as the row and aligns to its bottom
                // edge, so it overlaps the row only while edit mode shows it.
                var entry = new Entry();
                entry.Margin = new Thickness(20, 0);
                entry.HorizontalOptions = LayoutOptions.Fill;
                entry.SetBinding(VisualElement.IsVisibleProperty, "IsEditMode");
                // The keyboard follows the data type of the nominal value, through the converter
                // registered as "Ktc".
                entry.SetBinding(InputView.KeyboardProperty, new Binding("PresentationItem.NominalValue.DataType", converter: (IValueConverter)resources["Ktc"]));
                // Typed text is written to EditedTempValue. Save and undo then act on that
                // temporary value through the row's commands.
                entry.SetBinding(Entry.TextProperty, "PresentationItem.EditedTempValue");
                entry.VerticalOptions = LayoutOptions.EndAndExpand;
                entry.WidthRequest = 180;
                // The box takes at most 20 characters.
                var maxLength = new MaxLengthBehavior();
                maxLength.SetValue(MaxLengthBehavior.MaxLengthProperty, 20);
                entry.Behaviors.Add(maxLength);
                grid.Children.Add(entry);

                return grid;
            }
        }
    }
}
