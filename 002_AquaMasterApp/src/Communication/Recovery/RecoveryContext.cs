using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Recovery
{
    /// <summary>
    /// Context for talking to a device whose key is not known; it has no operation of its own yet.
    /// </summary>
    public class RecoveryContext : CommunicationContextBase
    {
        public RecoveryContext(INfcDataDispatcher dispatcher, INfcCommunicator communicator,
            ICurrentDevice currentDevice, IDeviceRepository deviceRepository, IMvxMessenger messenger)
            : base(dispatcher, communicator, currentDevice, deviceRepository, messenger)
        {
        }
    }
}
