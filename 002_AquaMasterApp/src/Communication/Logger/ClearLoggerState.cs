using System;
using System.Linq;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Extensions;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Communication.Logger
{
    /// <summary>
    /// On the first reply sends the clear command; its acknowledgement ends the operation.
    /// </summary>
    internal class ClearLoggerState : CommunicationStateBase
    {
        private bool _clearSent;
        protected ClearLoggerContext Context => (ClearLoggerContext)base.Context;

        public ClearLoggerState(ClearLoggerContext context, IMvxMessenger messenger) : base(context, messenger)
        {
        }

        protected override void HandleInner(NfcData data)
        {
            if (!_clearSent)
            {
                Context.InitializeContext(data.Contents);
                Context.Communicator.Write(LoggerFrameBuilder.GetClearLoggerContents(Context));
                _clearSent = true;
                Context.Communicator.RequestDispatch();
                return;
            }

            if (!data.Contents.DoapFrames.Any() || data.Contents.DoapFrames[0].GetErrorCode() != 0)
            {
                throw new Exception("App.Error.OperationFailed".Translate());
            }

            Context.Dispatcher.Reset(true);
        }
    }
}
