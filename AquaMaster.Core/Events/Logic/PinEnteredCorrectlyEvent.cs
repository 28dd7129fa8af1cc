using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The PIN entered on the lock overlay was right.
    /// </summary>
    public class PinEnteredCorrectlyEvent : MvxMessage
    {
        public PinEnteredCorrectlyEvent(object sender) : base(sender)
        {
        }
    }
}
