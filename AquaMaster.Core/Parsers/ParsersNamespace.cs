namespace AquaMaster.Core.Parsers
{
    /// <summary>
    /// Holds the namespace ChartView.xaml.cs imports; nothing of it is used.
    /// </summary>
    public static class ParsersNamespace
    {
    }
}
