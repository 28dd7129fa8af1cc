using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Logger
{
    /// <summary>
    /// Context for emptying the device's logger; it has no operation of its own yet.
    /// </summary>
    public class ClearLoggerContext : CommunicationContextBase
    {
        public ClearLoggerContext(INfcDataDispatcher dispatcher, INfcCommunicator communicator,
            ICurrentDevice currentDevice, IDeviceRepository deviceRepository, IMvxMessenger messenger)
            : base(dispatcher, communicator, currentDevice, deviceRepository, messenger)
        {
        }
    }
}
