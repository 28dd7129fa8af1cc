// Stands in for MvvmCross 5 (MvvmCross.Plugins.Messenger.MvxSubscriptionToken): holds the handler alive and
// unsubscribes it on Dispose.
using System;

namespace MvvmCross.Plugins.Messenger
{
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly object _handler;
        private Action _unsubscribe;

        internal MvxSubscriptionToken(Guid id, Action unsubscribe, object handler)
        {
            Id = id;
            _unsubscribe = unsubscribe;
            _handler = handler;
        }

        public Guid Id { get; }

        public void Dispose()
        {
            var unsubscribe = System.Threading.Interlocked.Exchange(ref _unsubscribe, null);
            unsubscribe?.Invoke();
        }
    }
}
