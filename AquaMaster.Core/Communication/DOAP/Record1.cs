namespace AquaMaster.Core.Communication.DOAP
{
    /// <summary>
    /// The clear header of an NFC message: who sent it, the device's type and id, and the IV the
    /// payload is encrypted with. The layout is described at the top of NfcContents.
    /// </summary>
    public class Record1
    {
        public const char ORIGINATOR_PHONE = 'P';
        public const char ORIGINATOR_DEVICE = 'D';

        public Record1(char originator, ushort deviceType, uint deviceId, byte[] iv)
        {
            Originator = originator;
            DeviceType = deviceType;
            DeviceId = deviceId;
            IV = iv ?? new byte[NfcContents.IvLength];
        }

        public char Originator { get; }

        public ushort DeviceType { get; }

        public uint DeviceId { get; }

        public byte[] IV { get; }
    }
}
