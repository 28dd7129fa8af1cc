namespace AquaMaster.Core.Logger
{
    /// <summary>
    /// One logger the user can read: the service (subsystem) and data object its records come
    /// from, and the size of one record in bytes.
    /// </summary>
    public class LoggerOption
    {
        public int ServiceId { get; set; }

        public int LoggerRequest { get; set; }

        public int BlockSize { get; set; }

        public string Title { get; set; }

        public string TranslatedTitle { get; set; }

        public string Name { get; set; }
    }
}
