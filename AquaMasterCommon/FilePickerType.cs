namespace AquaMasterCommon
{
    /// <summary>
    /// The kind of file the user is asked to pick: a device definition (DDF) or a firmware update.
    /// </summary>
    public enum FilePickerType
    {
        DdfFile,
        PerkyUpdate,
        Ddf = DdfFile
    }
}
