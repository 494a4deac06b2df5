// Stand-in for Prism (Prism.Events.PubSubEvent), written for this app from its callers.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);
        public void Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);
        /// <summary>
        /// Prism returns a SubscriptionToken and has filter overloads; here nothing is returned, so
        /// unsubscribing needs the same delegate.
        /// </summary>
        public void Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => Add(action, threadOption, keepSubscriberReferenceAlive);
        public void Unsubscribe(Action subscriber) => Remove(subscriber);

        public void Publish()
        {
            foreach (var (d, option) in Live()) Deliver((Action)d, option);
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => Add(action, threadOption, keepSubscriberReferenceAlive);
        public void Unsubscribe(Action<TPayload> subscriber) => Remove(subscriber);

        public void Publish(TPayload payload)
        {
            foreach (var (d, option) in Live())
            {
                var action = (Action<TPayload>)d;
                Deliver(() => action(payload), option);
            }
        }
    }
}
