using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Application
{
    /// <summary>
    /// The current device or its data has changed.
    /// </summary>
    public class CurrentDeviceChangedEvent : MvxMessage
    {
        public CurrentDeviceChangedEvent(object sender) : base(sender)
        {
        }
    }
}
