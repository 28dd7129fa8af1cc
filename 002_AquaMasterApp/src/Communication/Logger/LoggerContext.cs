using System.Collections.Generic;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.EventLogger;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Logger
{
    /// <summary>
    /// Holds a logger download: the frames kept so far and the record progress.
    /// </summary>
    public class LoggerContext : CommunicationContextBase
    {
        private int _recordsReceived;

        public IEventLogger EventLogger { get; private set; }

        public List<DoapFrame> DoapFrames { get; private set; }

        /// <summary>
        /// Records the chosen time range should hold, worked out from the device's interval.
        /// </summary>
        public int TotalRecords { get; set; }

        public LoggerContext(INfcDataDispatcher dispatcher, INfcCommunicator communicator,
            ICurrentDevice currentDevice, IDeviceRepository deviceRepository, IMvxMessenger messenger, IEventLogger eventLogger)
            : base(dispatcher, communicator, currentDevice, deviceRepository, messenger)
        {
            EventLogger = eventLogger;
            DoapFrames = new List<DoapFrame>();
            TotalRecords = 1;
            GotoState(new LoggerParamsGatheringState(this, messenger));
        }

        /// <summary>
        /// Adds the records of one reply to the running count and publishes it against the total.
        /// </summary>
        public void UpdateProgress(int records)
        {
            _recordsReceived += records;
            _messenger.Publish(new ProgressBarForPacketsChangedEvent(this, _recordsReceived, TotalRecords, false));
        }
    }
}
