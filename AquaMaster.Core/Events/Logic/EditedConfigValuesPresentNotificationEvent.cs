using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// Tells that the arrived device still has configuration edits waiting to be sent.
    /// </summary>
    public class EditedConfigValuesPresentNotificationEvent : MvxMessage
    {
        public EditedConfigValuesPresentNotificationEvent(object sender) : base(sender)
        {
        }
    }
}
