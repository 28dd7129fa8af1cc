namespace AquaMaster.Core.EventLogger
{
    /// <summary>
    /// Writes a dump of the event logger to a file the user can reach.
    /// </summary>
    public interface IEventLoggerSaver
    {
        void Save(string fileName, string content);
    }
}
