using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Communication.Infrastructure
{
    /// <summary>
    /// The shared part of a communication context: the services, the zero block that names the
    /// device, the key and IV of the outgoing messages, and the current state.
    /// </summary>
    public abstract class CommunicationContextBase : ICommunicationContext
    {
        protected readonly IMvxMessenger _messenger;
        private CommunicationStateBase _state;

        protected CommunicationContextBase(INfcDataDispatcher dispatcher, INfcCommunicator communicator,
            ICurrentDevice currentDevice, IDeviceRepository deviceRepository, IMvxMessenger messenger)
        {
            Dispatcher = dispatcher;
            Communicator = communicator;
            CurrentDevice = currentDevice;
            DeviceRepository = deviceRepository;
            _messenger = messenger;
            NfcSettings._makeShortRunning();
        }

        public INfcDataDispatcher Dispatcher { get; }

        public INfcCommunicator Communicator { get; }

        public ICurrentDevice CurrentDevice { get; }

        protected IDeviceRepository DeviceRepository { get; }

        public NfcContents ZeroBlock { get; private set; }

        public byte[] IV { get; private set; }

        public byte[] Password { get; private set; }

        /// <summary>
        /// The zero block names the device; the requests are encrypted with the key its reply was
        /// read with, under a fresh IV.
        /// </summary>
        public virtual void InitializeContext(NfcContents zeroBlock)
        {
            ZeroBlock = zeroBlock;
            IV = DoapEncryptor.CreateIv();
            Password = zeroBlock.Key != null && zeroBlock.Key.Length == DoapEncryptor.KeyLength
                ? zeroBlock.Key
                : new byte[DoapEncryptor.KeyLength];
        }

        public void GotoState(CommunicationStateBase state)
        {
            _state = state;
        }

        public void Handle(NfcData data)
        {
            _state?.Handle(data);
        }
    }
}
