using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Application
{
    /// <summary>
    /// Asks the side menu to open.
    /// </summary>
    public class ShowSideDrawerEvent : MvxMessage
    {
        public ShowSideDrawerEvent(object sender) : base(sender)
        {
        }
    }
}
