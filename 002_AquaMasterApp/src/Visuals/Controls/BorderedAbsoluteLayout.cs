/*
 * Lays out children as a normal AbsoluteLayout, then re-lays out at most one FillingFrame child so
 * it sits inset inside the layout; it also exposes a bindable border colour.
 */
using System.Linq;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Controls
{
    public class BorderedAbsoluteLayout : AbsoluteLayout
    {
        public static BindableProperty BorderColorProperty =
    BindableProperty.Create<BorderedAbsoluteLayout, Color>(
        o => o.BorderColor, Color.Transparent, BindingMode.TwoWay);

        public Color BorderColor
        {
            get { return (Color) GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }


        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            FillingFrame child = Children.OfType<FillingFrame>().SingleOrDefault();
            if (child != null)
            {
                // The frame's size comes from Bounds rather than the passed size, so a 100x50
                // layout places it at (2,1) sized 96x48. SingleOrDefault above throws if there are
                // several FillingFrames.
                child.Layout(new Rectangle(2, 1, Bounds.Width - 4, Bounds.Height - 2));
            }

        }
    }
}
