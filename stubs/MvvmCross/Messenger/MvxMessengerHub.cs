// Stands in for MvvmCross 5 (MvvmCross.Plugins.Messenger.MvxMessengerHub): the messenger the start registers as
// the single IMvxMessenger. Subscriptions are weak: the hub keeps only a weak reference to each handler, the
// token keeps the handler itself, so a handler is delivered to while its token is alive.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace MvvmCross.Plugins.Messenger
{
    /// <summary>
    /// Delivers each published message to the live handlers registered for its runtime type; unlike
    /// the MvvmCross hub, whose Subscribe also takes a reference kind (weak by default, or strong)
    /// and a tag, every subscription here is weak and untagged, so once a dropped token's handler
    /// is collected it is no longer called.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            public Guid Id;
            public WeakReference<Delegate> Handler;
            public bool OnMainThread;
            public Action<Delegate, MvxMessage> Deliver;
        }

        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, true);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
        {
            if (token != null)
                Remove(typeof(TMessage), token.Id);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            // Subscribers of the message's own type get it. Delivery walks a copy: handlers subscribe and
            // unsubscribe while it runs.
            var messageType = message.GetType();
            Subscription[] snapshot;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(messageType, out var list))
                    return;
                list.RemoveAll(s => !s.Handler.TryGetTarget(out _));
                snapshot = list.ToArray();
            }

            foreach (var subscription in snapshot)
            {
                if (!subscription.Handler.TryGetTarget(out var handler) || !IsSubscribed(messageType, subscription))
                    continue;
                if (subscription.OnMainThread && Device.IsInvokeRequired)
                    Device.BeginInvokeOnMainThread(() => subscription.Deliver(handler, message));
                else
                    subscription.Deliver(handler, message);
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, bool onMainThread) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));

            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                Handler = new WeakReference<Delegate>(deliveryAction),
                OnMainThread = onMainThread,
                Deliver = (handler, message) => ((Action<TMessage>)handler)((TMessage)message)
            };
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    _subscriptions[typeof(TMessage)] = list = new List<Subscription>();
                list.Add(subscription);
            }
            return new MvxSubscriptionToken(subscription.Id, () => Remove(typeof(TMessage), subscription.Id), deliveryAction);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(messageType, out var list))
                    list.RemoveAll(s => s.Id == id);
            }
        }

        private bool IsSubscribed(Type messageType, Subscription subscription)
        {
            lock (_subscriptions)
                return _subscriptions.TryGetValue(messageType, out var list) && list.Contains(subscription);
        }
    }
}
