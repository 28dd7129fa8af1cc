using AquaMaster.App.Communication.Handshake;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using Autofac;

namespace AquaMaster.App.Communication
{
    /// <summary>
    /// Holds the current communication context and hands every NFC reply to it. Contexts are made
    /// on first use, since each context needs this dispatcher; Reset goes back to a fresh
    /// handshake.
    /// </summary>
    public class NfcDataDispatcher : INfcDataDispatcher
    {
        private readonly ILifetimeScope _scope;
        private readonly object _lock = new object();
        private ICommunicationContext _context;

        public NfcDataDispatcher(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public void Dispatch(NfcData data)
        {
            ICommunicationContext context;
            lock (_lock)
            {
                context = _context ?? (_context = _scope.Resolve<HandshakeContext>());
            }

            context.Handle(data);
        }

        public void SetContext(ICommunicationContext context)
        {
            lock (_lock)
            {
                _context = context;
            }
        }

        public void Reset(bool resetContext)
        {
            // An operation has ended: frame checks go back on and the next reply starts a new
            // handshake.
            DoapFrame._checkCrc();
            if (resetContext)
            {
                SetContext(null);
            }
        }
    }
}
