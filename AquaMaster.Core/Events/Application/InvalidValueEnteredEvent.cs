using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Application
{
    /// <summary>
    /// An edited configuration value did not pass validation.
    /// </summary>
    public class InvalidValueEnteredEvent : MvxMessage
    {
        public InvalidValueEnteredEvent(object sender) : base(sender)
        {
        }
    }
}
