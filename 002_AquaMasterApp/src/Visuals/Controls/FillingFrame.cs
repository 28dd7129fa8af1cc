using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Controls
{
    /// <summary>
    /// Background panel of a BorderedAbsoluteLayout row: the layout places it over its whole area
    /// less the border, so the layout's own colour shows only as the border.
    /// </summary>
    public class FillingFrame : Frame
    {
        public FillingFrame()
        {
            Padding = 0;
            HasShadow = false;
        }
    }
}
