namespace AquaMaster.App.Visuals.Controls
{
    /// <summary>
    /// The app's image button: the Core one with its Source, ImageTintColor, ImagePadding and
    /// Orientation (AquaMaster.Core.Controls.ImageOrientation).
    /// </summary>
    public class ImageButton : AquaMaster.Core.Controls.ImageButton
    {
    }
}
