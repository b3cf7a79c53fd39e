// Stand-in for UnityEngine.Rendering's ObservableList and ListChangedEventArgs (from the render
// pipeline's core package): a list that tells its listeners which items leave it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class ListChangedEventArgs<T> : EventArgs
    {
    }

    public class ObservableList<T> : IEnumerable<T>
    {
        readonly List<T> m_aoItems = new List<T>();

        public event Action<ObservableList<T>, ListChangedEventArgs<T>> ItemRemoved;

        public void Add(T _oItem) { m_aoItems.Add(_oItem); }
        public bool Contains(T _oItem) { return m_aoItems.Contains(_oItem); }

        public bool Remove(T _oItem)
        {
            if (!m_aoItems.Remove(_oItem)) return false;
            ItemRemoved?.Invoke(this, new ListChangedEventArgs<T>());
            return true;
        }

        /// <summary>Removes the items one by one from the end, telling the listeners of each.</summary>
        public void Clear()
        {
            while (m_aoItems.Count > 0)
            {
                m_aoItems.RemoveAt(m_aoItems.Count - 1);
                ItemRemoved?.Invoke(this, new ListChangedEventArgs<T>());
            }
        }

        public IEnumerator<T> GetEnumerator() { return m_aoItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
