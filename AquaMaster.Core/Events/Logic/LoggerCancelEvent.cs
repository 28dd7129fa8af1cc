using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// Asks a running logger read-out to stop.
    /// </summary>
    public class LoggerCancelEvent : MvxMessage
    {
        public LoggerCancelEvent(object sender) : base(sender)
        {
        }
    }
}
