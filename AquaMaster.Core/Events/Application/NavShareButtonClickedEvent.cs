using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Application
{
    /// <summary>
    /// The share button of the header was pressed.
    /// </summary>
    public class NavShareButtonClickedEvent : MvxMessage
    {
        public NavShareButtonClickedEvent(object sender) : base(sender)
        {
        }
    }
}
