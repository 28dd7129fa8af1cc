using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Logger
{
    /// <summary>
    /// Empties the logger on the device at the next tag contact.
    /// </summary>
    public class ClearLoggerContext : CommunicationContextBase
    {
        public ClearLoggerContext(INfcDataDispatcher dispatcher, INfcCommunicator communicator,
            ICurrentDevice currentDevice, IDeviceRepository deviceRepository, IMvxMessenger messenger)
            : base(dispatcher, communicator, currentDevice, deviceRepository, messenger)
        {
            GotoState(new ClearLoggerState(this, messenger));
        }
    }
}
