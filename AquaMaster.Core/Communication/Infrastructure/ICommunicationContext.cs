using AquaMaster.Core.Communication.DOAP;

namespace AquaMaster.Core.Communication.Infrastructure
{
    /// <summary>
    /// One operation with a device (a handshake, an upload...): it holds the current state and
    /// hands it each reply.
    /// </summary>
    public interface ICommunicationContext
    {
        INfcCommunicator Communicator { get; }

        INfcDataDispatcher Dispatcher { get; }

        NfcContents ZeroBlock { get; }

        void InitializeContext(NfcContents zeroBlock);

        void GotoState(CommunicationStateBase state);

        void Handle(NfcData data);
    }
}
