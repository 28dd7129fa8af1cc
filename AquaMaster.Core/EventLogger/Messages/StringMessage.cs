/*
 * A log entry whose line is the timestamp followed by the given text unchanged.
 */
namespace AquaMaster.Core.EventLogger.Messages
{
    public class StringMessage : EventMessage
    {
        private readonly string _message;

        public StringMessage(string message)
        {
            _message = message;
        }

        protected override string Text => _message;
    }
}
