using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.NFC
{
    /// <summary>
    /// An NFC exchange with a device started (true) or ended (false).
    /// </summary>
    public class NfcConnectionStateEvent : MvxMessage
    {
        public NfcConnectionStateEvent(object sender, bool connectionState) : base(sender)
        {
            ConnectionState = connectionState;
        }

        public bool ConnectionState { get; }
    }
}
