using AquaMaster.Core.Logger;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// Logger records decoded from a read-out, ready to be shown.
    /// </summary>
    public class LoggerDataReceivedEvent : MvxMessage
    {
        public LoggerDataReceivedEvent(object sender, LoggerData data) : base(sender)
        {
            Data = data;
        }

        public LoggerData Data { get; }
    }
}
