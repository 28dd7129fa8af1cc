using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Application
{
    /// <summary>
    /// The menu button of the header was pressed.
    /// </summary>
    public class NavButtonClickedEvent : MvxMessage
    {
        public NavButtonClickedEvent(object sender) : base(sender)
        {
        }
    }
}
