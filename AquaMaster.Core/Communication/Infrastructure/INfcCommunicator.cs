using AquaMaster.Core.Communication.DOAP;

namespace AquaMaster.Core.Communication.Infrastructure
{
    /// <summary>
    /// The phone's NFC link to a device.
    /// </summary>
    public interface INfcCommunicator
    {
        /// <summary>
        /// Called once at app start.
        /// </summary>
        void Initialize();

        bool IsAvailable { get; }

        /// <summary>
        /// Sets the message the next RequestDispatch sends; the communicator keeps it, so a
        /// RequestDispatch without a new Write sends it again.
        /// </summary>
        void Write(NfcContents contents);

        /// <summary>
        /// Sends the written message; the reply (or the fault) reaches INfcDataDispatcher as NfcData.
        /// </summary>
        void RequestDispatch();
    }
}
