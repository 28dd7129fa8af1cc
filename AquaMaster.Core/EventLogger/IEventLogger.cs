using AquaMaster.Core.EventLogger.Messages;

namespace AquaMaster.Core.EventLogger
{
    /// <summary>
    /// Records the NFC exchanges and steps of the communication, for a dump the user can save or
    /// mail.
    /// </summary>
    public interface IEventLogger
    {
        void Log(EventMessage message);

        /// <summary>
        /// Every message logged so far as text, one per line, oldest first.
        /// </summary>
        string Dump();
    }
}
