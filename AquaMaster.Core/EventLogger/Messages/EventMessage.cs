using System;

namespace AquaMaster.Core.EventLogger.Messages
{
    /// <summary>
    /// One entry of the event logger; ToString gives its line in the dump.
    /// </summary>
    public abstract class EventMessage
    {
        protected EventMessage()
        {
            Time = DateTime.Now;
        }

        public DateTime Time { get; }

        protected abstract string Text { get; }

        public override string ToString()
        {
            return $"{Time:yyyy-MM-dd HH:mm:ss.fff} {Text}";
        }
    }
}
