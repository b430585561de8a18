// Stand-in for Prism (Prism.Events): an event aggregator that delivers each Publish to the live
// subscribers on the publisher's thread. Subscribers are held weakly, as Prism does by default.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase e))
                    _events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public class SubscriptionToken { }

    public abstract class EventBase
    {
        private sealed class Subscriber
        {
            public WeakReference Target;
            public MethodInfo Method;
            public SubscriptionToken Token = new SubscriptionToken();
        }

        private readonly List<Subscriber> _subscribers = new List<Subscriber>();

        /// <summary>
        /// A null action throws NullReferenceException here at action.Method, while Prism throws
        /// ArgumentNullException.
        /// </summary>
        protected SubscriptionToken InternalSubscribe(Delegate action)
        {
            var s = new Subscriber { Method = action.Method };
            if (action.Target != null) s.Target = new WeakReference(action.Target);
            lock (_subscribers) _subscribers.Add(s);
            return s.Token;
        }

        protected void InternalPublish(params object[] arguments)
        {
            List<Subscriber> snapshot;
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => s.Target != null && !s.Target.IsAlive);
                snapshot = new List<Subscriber>(_subscribers);
            }
            foreach (var s in snapshot)
            {
                object target = s.Target?.Target;
                if (s.Target != null && target == null) continue;
                try { s.Method.Invoke(target, arguments); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => InternalSubscribe(action);
        public void Publish() => InternalPublish();
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => InternalSubscribe(action);
        public void Publish(TPayload payload) => InternalPublish(payload);
    }
}
