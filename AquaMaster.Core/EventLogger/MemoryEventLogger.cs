/*
 * Collects event messages in one list in arrival order and renders them on demand; both members
 * lock the list, so logging from one thread while another dumps cannot corrupt it or split a dump.
 * Null messages are dropped.
 */
using System.Collections.Generic;
using System.Text;
using AquaMaster.Core.EventLogger.Messages;

namespace AquaMaster.Core.EventLogger
{
    /// <summary>
    /// Keeps the logged messages in memory for the life of the app.
    /// </summary>
    public class MemoryEventLogger : IEventLogger
    {
        private readonly List<EventMessage> _messages = new List<EventMessage>();

        public void Log(EventMessage message)
        {
            if (message == null)
                return;

            lock (_messages)
            {
                _messages.Add(message);
            }
        }

        public string Dump()
        {
            var dump = new StringBuilder();
            lock (_messages)
            {
                foreach (var message in _messages)
                    dump.AppendLine(message.ToString());
            }

            return dump.ToString();
        }
    }
}
