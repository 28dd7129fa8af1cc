using AquaMaster.Core.Communication.DOAP;

namespace AquaMaster.Core.Communication.Infrastructure
{
    /// <summary>
    /// What one exchange brought: the device's reply, or (Contents null) the fault that stopped it.
    /// </summary>
    public class NfcData
    {
        public NfcContents Contents { get; set; }

        public NfcFaultType? FaultType { get; set; }
    }

    public enum NfcFaultType
    {
        TagLost,
        Timeout,
        TransceiveFailed
    }
}
