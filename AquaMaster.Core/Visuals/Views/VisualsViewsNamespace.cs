namespace AquaMaster.Core.Visuals.Views
{
    /// <summary>
    /// Holds the namespace ToastPartView.xaml.cs (with AquaMaster.Core.Visuals) imports; nothing of it is used.
    /// </summary>
    public static class VisualsViewsNamespace
    {
    }
}
