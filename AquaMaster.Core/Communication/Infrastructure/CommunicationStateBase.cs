using System;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Extensions;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Communication.Infrastructure
{
    /// <summary>
    /// One step of a communication context. Handle passes a reply to HandleInner; a fault, or
    /// whatever HandleInner throws, ends the operation and is shown to the user.
    /// </summary>
    public abstract class CommunicationStateBase
    {
        protected readonly IMvxMessenger _messenger;

        protected CommunicationStateBase(ICommunicationContext context, IMvxMessenger messenger)
        {
            Context = context;
            _messenger = messenger;
        }

        protected ICommunicationContext Context { get; }

        public virtual void Handle(NfcData data)
        {
            if (data.FaultType.HasValue || data.Contents == null)
            {
                Fail("App.Error.OperationFailed".Translate() + ": " + data.FaultType);
                return;
            }

            try
            {
                HandleInner(data);
            }
            catch (Exception ex)
            {
                Fail(ex.Message);
            }
        }

        protected abstract void HandleInner(NfcData data);

        private void Fail(string message)
        {
            Context.Dispatcher.Reset(true);
            _messenger.Publish(new ToastMessageEvent(this, message));
        }
    }
}
