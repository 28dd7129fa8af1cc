using System.Linq;
using RalneBex.App.Visuals.Controls;
using RalneBex.App.Visuals.Helpers;
using RalneBex.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneBex.App
{
    public partial class RalneBexApp
    {
        private View LoadDataTemplate()
        {
            Grid grid = new Grid { BackgroundColor = (Color) Resources["FrameBorderColor"] };
            // Hides the whole row unless the reading is available and has a value.
            grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailableAndWithValue"));
            // The one-unit bottom margin lets the outer grid's border colour show beneath the row,
            // drawing a one-pixel separator line.
            Grid grid2 = new Grid { Margin = new Thickness(0,0,0,1) };
            AbsoluteLayout r = new AbsoluteLayout { BackgroundColor = (Color)Resources["FrameBackgroundColor"],HeightRequest = (double) Resources["RepeaterItemSmallerHeightDisplay"] };

            {
                Label label = new Label
                {
                    Style = (Style) Resources["BigWhiteHeaderStyle"],
                    YAlign = TextAlignment.Center
                };
                // Proportional bounds: the label is centred, spans 80% of the row width and half
                // its height.
                AbsoluteLayout.SetLayoutBounds(label, new Rectangle(.5, .5, .8, .5));
                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.All);
                label.SetBinding(Label.TextProperty, new Binding("Title"));
                r.Children.Add(label);
                NativeImage nimg = new NativeImage();
                // The icon sits at the right edge, a tenth of the width wide, vertically centred,
                // so it does not overlap the title.
                AbsoluteLayout.SetLayoutBounds(nimg, new Rectangle(.9, .5, .1, .5));
                AbsoluteLayout.SetLayoutFlags(nimg, AbsoluteLayoutFlags.All);
                nimg.SetBinding(Image.SourceProperty, new Binding("ValueText", converter: (IValueConverter)Resources["Isvc"]));
                r.Children.Add(nimg);
                grid2.Children.Add(r);
                grid.Children.Add(grid2);
                return grid;
            }
        }
    }
}
