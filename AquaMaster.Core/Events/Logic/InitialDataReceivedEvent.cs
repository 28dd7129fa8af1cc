using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The first block of a device read has arrived.
    /// </summary>
    public class InitialDataReceivedEvent : MvxMessage
    {
        public InitialDataReceivedEvent(object sender) : base(sender)
        {
        }
    }
}
