namespace AquaMaster.Core.Trans
{
    /// <summary>
    /// Holds the namespace ToastPartView.xaml.cs imports; nothing of it is used.
    /// </summary>
    public static class TransNamespace
    {
    }
}
