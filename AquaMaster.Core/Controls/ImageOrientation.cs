namespace AquaMaster.Core.Controls
{
    /// <summary>
    /// Where an ImageButton puts its image against its text.
    /// </summary>
    public enum ImageOrientation
    {
        ImageToLeft,
        CenterVertical,
        ImageCentered
    }
}
