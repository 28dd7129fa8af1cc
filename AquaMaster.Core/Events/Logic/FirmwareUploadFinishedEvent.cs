using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The firmware upload has ended; Success is false when the device's validation failed.
    /// </summary>
    public class FirmwareUploadFinishedEvent : MvxMessage
    {
        public FirmwareUploadFinishedEvent(object sender, bool success = true) : base(sender)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
