using System.Collections.Generic;
using System.Linq;
using AquaMaster.Core.Communication.DOAP;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// A device was read: its id, its type and the frames it answered with (null when only the
    /// id is known).
    /// </summary>
    public class DeviceArrivedEvent : MvxMessage
    {
        public DeviceArrivedEvent(object sender, string deviceId, string deviceType, IEnumerable<DoapFrame> frames) : base(sender)
        {
            DeviceId = deviceId;
            DeviceType = deviceType;
            Frames = frames?.ToList();
        }

        public string DeviceId { get; }

        public string DeviceType { get; }

        public List<DoapFrame> Frames { get; }
    }
}
