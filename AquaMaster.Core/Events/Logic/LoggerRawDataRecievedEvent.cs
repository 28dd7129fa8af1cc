using System.Collections.Generic;
using System.Linq;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Logger;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The logger frames read from the device for a request; Interrupted tells that the read
    /// stopped before all records came.
    /// </summary>
    public class LoggerRawDataRecievedEvent : MvxMessage
    {
        public LoggerRawDataRecievedEvent(object sender, IEnumerable<DoapFrame> frames, LoggerRetrivalRequest request, bool interrupted) : base(sender)
        {
            Frames = frames?.ToList();
            Request = request;
            Interrupted = interrupted;
        }

        public List<DoapFrame> Frames { get; }

        public LoggerRetrivalRequest Request { get; }

        public bool Interrupted { get; }
    }
}
