using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// Asks every holder of pending configuration edits to drop them.
    /// </summary>
    public class DeleteEditedConfigRequestEvent : MvxMessage
    {
        public DeleteEditedConfigRequestEvent(object sender) : base(sender)
        {
        }
    }
}
