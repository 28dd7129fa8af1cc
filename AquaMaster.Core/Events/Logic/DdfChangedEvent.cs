using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// A device definition file was added or removed.
    /// </summary>
    public class DdfChangedEvent : MvxMessage
    {
        public DdfChangedEvent(object sender) : base(sender)
        {
        }
    }
}
