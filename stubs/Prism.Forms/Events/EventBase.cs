// Stand-in for Prism (Prism.Events.EventBase), written for this app from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Events
{
    /// <summary>Holds the subscriptions of one event; subscribers are held weakly unless kept alive.</summary>
    public abstract class EventBase
    {
        // Closures that captured an owner's `this` live exactly as long as that owner.
        private static readonly ConditionalWeakTable<object, List<object>> ClosureOwners = new ConditionalWeakTable<object, List<object>>();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        internal void Add(Delegate action, ThreadOption option, bool keepAlive)
        {
            var subscription = new Subscription(action, option, keepAlive);
            lock (_subscriptions) _subscriptions.Add(subscription);
        }

        internal void Remove(Delegate action)
        {
            lock (_subscriptions)
            {
                int i = _subscriptions.FindIndex(s => s.Matches(action));
                if (i >= 0) _subscriptions.RemoveAt(i);
            }
        }

        /// <summary>The live subscribers (dead ones are pruned) with their thread option.</summary>
        internal List<(Delegate, ThreadOption)> Live()
        {
            var live = new List<(Delegate, ThreadOption)>();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s =>
                {
                    Delegate d = s.Get();
                    if (d != null) live.Add((d, s.Option));
                    return d == null;
                });
            }
            return live;
        }

        internal static void Deliver(Action call, ThreadOption option)
        {
            if (option == ThreadOption.UIThread) Device.BeginInvokeOnMainThread(call);
            else if (option == ThreadOption.BackgroundThread) Task.Run(call);
            else call();
        }

        private sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _type;
            public readonly ThreadOption Option;

            public Subscription(Delegate action, ThreadOption option, bool keepAlive)
            {
                Option = option;
                object target = action.Target;
                Type targetType = target?.GetType();
                object owner = targetType != null && targetType.IsDefined(typeof(CompilerGeneratedAttribute), false)
                    ? targetType.GetField("<>4__this")?.GetValue(target) : target;
                // Static methods, kept-alive subscribers and closures without an owner are held strongly.
                if (keepAlive || owner == null)
                {
                    _strong = action;
                    return;
                }
                // Prism holds only the closure weakly, so it can be collected while its owner
                // lives and the subscription stops; here the closure lives as long as its owner.
                if (owner != target)
                {
                    var closures = ClosureOwners.GetValue(owner, _ => new List<object>());
                    lock (closures) closures.Add(target);
                }
                _target = new WeakReference(target);
                _method = action.Method;
                _type = action.GetType();
            }

            public Delegate Get()
                => _strong ?? (_target.Target is object t ? Delegate.CreateDelegate(_type, t, _method) : null);

            public bool Matches(Delegate action)
                => _strong != null ? _strong.Equals(action) : action.Target == _target.Target && action.Method == _method;
        }
    }
}
