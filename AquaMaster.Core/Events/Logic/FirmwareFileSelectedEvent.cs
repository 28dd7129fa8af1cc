using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The firmware file pick has ended; Success tells whether a file was read and stored.
    /// </summary>
    public class FirmwareFileSelectedEvent : MvxMessage
    {
        public FirmwareFileSelectedEvent(object sender, bool success) : base(sender)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
