using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Application
{
    /// <summary>
    /// A device was added to, changed in or removed from the stored devices.
    /// </summary>
    public class DeviceListModifiedEvent : MvxMessage
    {
        public DeviceListModifiedEvent(object sender) : base(sender)
        {
        }
    }
}
