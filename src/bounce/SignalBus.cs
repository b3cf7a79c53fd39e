using System;
using System.Collections.Generic;

namespace bounce
{
    /// <summary>
    /// Signals between parts of the game, by type. FireWithArgs reaches the subscribers of the
    /// signal's own type; AbstractFire also those of its base classes and interfaces (the
    /// commentator listens to ICommentatorEvent). The flag the callers may give AbstractFire does
    /// not change who is reached.
    /// </summary>
    public static class SignalBus
    {
        static readonly Dictionary<Type, List<Action<object>>> ms_dSubscribers = new Dictionary<Type, List<Action<object>>>();

        /// <summary>
        /// Disposing the result ends the subscription.
        /// </summary>
        public static IDisposable Subscribe<T>(Action<T> _oHandler)
        {
            if (!ms_dSubscribers.TryGetValue(typeof(T), out List<Action<object>> aoHandlers))
            {
                aoHandlers = new List<Action<object>>();
                ms_dSubscribers[typeof(T)] = aoHandlers;
            }
            Action<object> oHandler = o => _oHandler((T)o);
            aoHandlers.Add(oHandler);
            return new Subscription(() => aoHandlers.Remove(oHandler));
        }

        public static void FireWithArgs<T>(T _oSignal)
        {
            deliver(_oSignal.GetType(), _oSignal);
        }

        public static void AbstractFire<T>(T _oSignal, bool _bFlag = false)
        {
            Type t = _oSignal.GetType();
            for (Type tBase = t; tBase != null; tBase = tBase.BaseType) deliver(tBase, _oSignal);
            foreach (Type tInterface in t.GetInterfaces()) deliver(tInterface, _oSignal);
        }

        static void deliver(Type _t, object _oSignal)
        {
            if (!ms_dSubscribers.TryGetValue(_t, out List<Action<object>> aoHandlers)) return;
            // A handler may subscribe or unsubscribe while the signal goes out.
            foreach (Action<object> oHandler in aoHandlers.ToArray()) oHandler(_oSignal);
        }

        class Subscription : IDisposable
        {
            Action m_oEnd;
            public Subscription(Action _oEnd) { m_oEnd = _oEnd; }
            public void Dispose() { m_oEnd?.Invoke(); m_oEnd = null; }
        }
    }

    /// <summary>
    /// Holds subscriptions; Dispose ends all it holds and leaves it empty for new ones.
    /// </summary>
    public class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> m_aoItems = new List<IDisposable>();

        public void Add(IDisposable _o) { m_aoItems.Add(_o); }

        public void Dispose()
        {
            foreach (IDisposable o in m_aoItems) o.Dispose();
            m_aoItems.Clear();
        }
    }

    public static class SignalUtils
    {
        public static IDisposable AddTo(this IDisposable _o, CompositeDisposable _oDisposables)
        {
            _oDisposables.Add(_o);
            return _o;
        }
    }
}
