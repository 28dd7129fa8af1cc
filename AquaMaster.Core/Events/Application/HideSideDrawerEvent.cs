using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Application
{
    /// <summary>
    /// Asks the side menu to close.
    /// </summary>
    public class HideSideDrawerEvent : MvxMessage
    {
        public HideSideDrawerEvent(object sender) : base(sender)
        {
        }
    }
}
