// Stand-in for UnityEngine.Events: UnityEvent keeps its listeners and calls them in order on
// Invoke (listeners set in the inspector are not here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 _arg0);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> m_aoListeners = new List<UnityAction>();
        public void AddListener(UnityAction _oCall) { m_aoListeners.Add(_oCall); }
        public void RemoveListener(UnityAction _oCall) { m_aoListeners.Remove(_oCall); }
        public override void RemoveAllListeners() { m_aoListeners.Clear(); }
        public void Invoke() { foreach (UnityAction o in m_aoListeners.ToArray()) o(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_aoListeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> _oCall) { m_aoListeners.Add(_oCall); }
        public void RemoveListener(UnityAction<T0> _oCall) { m_aoListeners.Remove(_oCall); }
        public override void RemoveAllListeners() { m_aoListeners.Clear(); }
        public void Invoke(T0 _arg0) { foreach (UnityAction<T0> o in m_aoListeners.ToArray()) o(_arg0); }
    }
}
