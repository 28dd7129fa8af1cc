using AquaMaster.Core.Logger;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The logger read-out the user asked for, handed to the logger exchange.
    /// </summary>
    public class LoggerRetrivalParamsEvent : MvxMessage
    {
        public LoggerRetrivalParamsEvent(object sender, LoggerRetrivalRequest request) : base(sender)
        {
            Request = request;
        }

        public LoggerRetrivalRequest Request { get; }
    }
}
