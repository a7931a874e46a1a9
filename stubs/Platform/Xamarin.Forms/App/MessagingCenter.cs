// Stand-in for Xamarin.Forms (MessagingCenter): publish/subscribe keyed by message, sender type and argument type.
// Subscribers are held weakly (as in Xamarin.Forms): a callback that is a method of the subscriber does not keep it alive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms also offers MessagingCenter.Instance and the IMessagingCenter interface; this
    /// stub has neither, so only the static Send, Subscribe and Unsubscribe calls can be used.
    /// </summary>
    public class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public WeakReference Target;        // set when the callback is a method of the subscriber itself
            public MethodInfo Method;
            public Delegate Callback;           // otherwise the delegate itself
            public object Source;

            public bool Alive => Subscriber.IsAlive && (Target == null || Target.IsAlive);

            public void Invoke(object sender, object[] args)
            {
                if (Source != null && !ReferenceEquals(Source, sender)) return;
                try
                {
                    if (Target == null) Callback.DynamicInvoke(args);
                    else if (Target.Target is object t) Method.Invoke(t, args);
                }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        static readonly Dictionary<(string, Type, Type), List<Subscription>> subscriptions = new Dictionary<(string, Type, Type), List<Subscription>>();
        static readonly object gate = new object();

        static void Add(object subscriber, string message, Type senderType, Type argsType, Delegate callback, object source)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            var s = new Subscription { Subscriber = new WeakReference(subscriber), Source = source };
            if (ReferenceEquals(callback.Target, subscriber)) { s.Target = new WeakReference(callback.Target); s.Method = callback.Method; }
            else s.Callback = callback;
            lock (gate)
            {
                var key = (message, senderType, argsType);
                if (!subscriptions.TryGetValue(key, out var list)) subscriptions[key] = list = new List<Subscription>();
                list.Add(s);
            }
        }

        static void Deliver(string message, Type senderType, Type argsType, object sender, object[] args)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            List<Subscription> copy;
            lock (gate)
            {
                if (!subscriptions.TryGetValue((message, senderType, argsType), out var list)) return;
                list.RemoveAll(s => !s.Alive);
                copy = list.ToList();
            }
            foreach (var s in copy)
            {
                bool still;
                lock (gate) still = subscriptions.TryGetValue((message, senderType, argsType), out var l) && l.Contains(s);
                if (still) s.Invoke(sender, args);
            }
        }

        static void Remove(object subscriber, string message, Type senderType, Type argsType)
        {
            lock (gate)
            {
                if (subscriptions.TryGetValue((message, senderType, argsType), out var list))
                    list.RemoveAll(s => !s.Alive || ReferenceEquals(s.Subscriber.Target, subscriber));
            }
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver(message, typeof(TSender), typeof(TArgs), sender, new object[] { sender, args });

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver(message, typeof(TSender), null, sender, new object[] { sender });

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), callback, source);

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, callback, source);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
            => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
            => Remove(subscriber, message, typeof(TSender), null);
    }
}
