using Xamarin.Forms;

namespace AquaMaster.Core.Controls
{
    /// <summary>
    /// An image drawn by the platform's native image view.
    /// </summary>
    public class NativeImage : Image
    {
    }
}
