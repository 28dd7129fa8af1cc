namespace AquaMaster.Core.Services
{
    /// <summary>
    /// The app's version text, set when the app's module loads.
    /// </summary>
    public static class VersionNumber
    {
        public static string VersionNum { get; set; }
    }
}
