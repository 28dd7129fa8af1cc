// Stands in for MvvmCross 5 (MvvmCross.Plugins.Messenger.IMvxMessenger).
using System;

namespace MvvmCross.Plugins.Messenger
{
    public interface IMvxMessenger
    {
        /// <summary>The handler runs on the publisher's thread. It lives only while the returned token lives.</summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        /// <summary>The handler runs on the UI thread. It lives only while the returned token lives.</summary>
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        /// <summary>Removes the subscription of that token from TMessage's list; nothing happens when it is not there.</summary>
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }
}
