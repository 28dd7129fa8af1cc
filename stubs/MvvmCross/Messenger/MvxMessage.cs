// Stands in for MvvmCross 5 (MvvmCross.Plugins.Messenger.MvxMessage): the base of every published message.
using System;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }
}
