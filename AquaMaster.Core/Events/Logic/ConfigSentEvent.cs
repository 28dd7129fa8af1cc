using System.Collections.Generic;
using AquaMaster.Core.Communication.DOAP;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The edited configuration was written to the device. Errors holds the frames the device
    /// refused; ClearOnlyNotExpectingResponse clears only the edits that expect no answer.
    /// </summary>
    public class ConfigSentEvent : MvxMessage
    {
        public ConfigSentEvent(object sender) : base(sender)
        {
        }

        public bool ClearOnlyNotExpectingResponse { get; set; }

        public List<DoapFrame> Errors { get; set; }
    }
}
