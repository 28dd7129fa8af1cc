using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The device answered with data that the stored password could not decrypt.
    /// </summary>
    public class WrongPasswordEvent : MvxMessage
    {
        public WrongPasswordEvent(object sender) : base(sender)
        {
        }
    }
}
