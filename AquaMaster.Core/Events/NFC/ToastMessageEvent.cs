using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.NFC
{
    /// <summary>
    /// A short message to show as a toast.
    /// </summary>
    public class ToastMessageEvent : MvxMessage
    {
        public ToastMessageEvent(object sender, string toastText) : base(sender)
        {
            ToastText = toastText;
        }

        public string ToastText { get; }
    }
}
