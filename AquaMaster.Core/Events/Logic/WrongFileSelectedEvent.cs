using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The picked file is not a valid device definition file.
    /// </summary>
    public class WrongFileSelectedEvent : MvxMessage
    {
        public WrongFileSelectedEvent(object sender) : base(sender)
        {
        }
    }
}
