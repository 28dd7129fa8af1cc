/*
 * Carries the number of firmware packets sent so far and their total over the MvvmCross messenger,
 * fixed at construction, so a subscriber can show upload progress.
 */
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// One more firmware packet was sent.
    /// </summary>
    public class FirmwareUploadProgressChangedEvent : MvxMessage
    {
        public FirmwareUploadProgressChangedEvent(object sender, int currentPacket, int totalPackets) : base(sender)
        {
            CurrentPacket = currentPacket;
            TotalPackets = totalPackets;
        }

        public int CurrentPacket { get; }

        public int TotalPackets { get; }
    }
}
