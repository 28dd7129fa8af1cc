using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The PIN was set (empty when it was removed).
    /// </summary>
    public class PinSetEvent : MvxMessage
    {
        public PinSetEvent(object sender, string pin) : base(sender)
        {
            Pin = pin;
        }

        public string Pin { get; }
    }
}
