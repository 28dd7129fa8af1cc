using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// Progress of a block-wise NFC exchange. The last argument of the callers (always false) is
    /// read by no subscriber.
    /// </summary>
    public class ProgressBarForPacketsChangedEvent : MvxMessage
    {
        public ProgressBarForPacketsChangedEvent(object sender, int currentPacket, int totalPackets, bool finished) : base(sender)
        {
            CurrentPacket = currentPacket;
            TotalPackets = totalPackets;
        }

        public int CurrentPacket { get; }

        public int TotalPackets { get; }
    }
}
