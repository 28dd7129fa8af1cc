namespace AquaMaster.Core.Logger
{
    /// <summary>
    /// A record interval in minutes with its display name.
    /// </summary>
    public class IntervalOptions
    {
        public int Interval { get; set; }

        public string Name { get; set; }
    }
}
