using RalneBex.Core.Controls;
using Xamarin.Forms;

namespace RalneBex.App
{
    public partial class RalneBexApp : Application
    {
        /// <summary>
        /// Builds the smaller repeater item: a framed row with the title on the left
        /// and the value shown as an image on the right.
        /// </summary>
        internal DataTemplate CreateSmallerValueItemTemplate()
        {
            // The factory runs once per item, so every item gets its own views. A missing resource
            // key or a wrong cast throws here at item creation, not at startup.
            return new DataTemplate(() =>
            {
                var frameGrid = new Grid
                {
                    BackgroundColor = (Color)Resources["FrameBorderColor"]
                };
                // Binding visibility on the outer grid hides the border along with the content.
                frameGrid.SetBinding(VisualElement.IsVisibleProperty, "IsAvailableAndWithValue");

                // The 1-unit top and bottom margins let the FrameBorderColor grid show as thin
                // lines above and below the row.
                var contentGrid = new Grid
                {
                    Margin = new Thickness(0, 1, 0, 1)
                };

                var itemLayout = new AbsoluteLayout
                {
                    BackgroundColor = (Color)Resources["FrameBackgroundColor"],
                    HeightRequest = (double)Resources["RepeaterItemSmallerHeightDisplay"]
                };

                var titleLabel = new Label();
                AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(0.5, 0.5, 0.8, 0.5));
                AbsoluteLayout.SetLayoutFlags(titleLabel, AbsoluteLayoutFlags.All);
                titleLabel.Style = (Style)Resources["BigWhiteHeaderStyle"];
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.VerticalTextAlignment = TextAlignment.Center;
                itemLayout.Children.Add(titleLabel);

                var valueImage = new NativeImage();
                // A proportional x is measured against the width left over after the child's
                // width. With a row 100 wide, the image starts at 0.9 × (100 − 10) = 81 and ends
                // at 91.
                AbsoluteLayout.SetLayoutBounds(valueImage, new Rectangle(0.9, 0.5, 0.1, 0.5));
                AbsoluteLayout.SetLayoutFlags(valueImage, AbsoluteLayoutFlags.All);
                valueImage.SetBinding(Image.SourceProperty, new Binding("ValueText", converter: (IValueConverter)Resources["Isvc"]));
                itemLayout.Children.Add(valueImage);

                contentGrid.Children.Add(itemLayout);
                frameGrid.Children.Add(contentGrid);

                return frameGrid;
            });
        }
    }
}
