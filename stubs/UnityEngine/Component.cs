// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the link to the GameObject, the
// enabled flag with its OnEnable/OnDisable messages, and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject m_oGameObject;

        internal void attach(GameObject _oGameObject) { m_oGameObject = _oGameObject; }

        public GameObject gameObject { get { return m_oGameObject; } }
        public Transform transform { get { return m_oGameObject.transform; } }
        public override string name { get { return m_oGameObject.name; } set { m_oGameObject.name = value; } }
        public bool CompareTag(string _sTag) { return m_oGameObject.CompareTag(_sTag); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public T GetComponent<T>() { return m_oGameObject.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T _oComponent) { return m_oGameObject.TryGetComponent(out _oComponent); }
        public T[] GetComponents<T>() { return m_oGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool _bIncludeInactive = false) { return m_oGameObject.GetComponentInChildren<T>(_bIncludeInactive); }
        public T[] GetComponentsInChildren<T>(bool _bIncludeInactive = false) { return m_oGameObject.GetComponentsInChildren<T>(_bIncludeInactive); }
        public T GetComponentInParent<T>(bool _bIncludeInactive = false) { return m_oGameObject.GetComponentInParent<T>(_bIncludeInactive); }
    }

    public class Behaviour : Component
    {
        bool m_bEnabled = true;

        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled == value) return;
                m_bEnabled = value;
                if (this is MonoBehaviour oBehaviour) EngineLoop.refresh(oBehaviour);
            }
        }

        internal void setEnabledSilently(bool _bValue) { m_bEnabled = _bValue; }

        public bool isActiveAndEnabled { get { return m_bEnabled && !m_bDestroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by the frame loop.
        internal bool m_bAwoken, m_bStarted, m_bOn;

        /// <summary>
        /// Unlike Unity, which refuses to start a coroutine on an inactive object and logs an
        /// error, this stub starts it whatever the object's state.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator _oRoutine) { return EngineLoop.startCoroutine(this, _oRoutine); }
        public void StopCoroutine(Coroutine _oCoroutine) { if (_oCoroutine != null) _oCoroutine.stop(); }

        /// <summary>Calls the named method of this behaviour after _fDelay seconds of scaled time.</summary>
        public void Invoke(string _sMethod, float _fDelay) { StartCoroutine(invokeLater(_sMethod, _fDelay)); }
        IEnumerator invokeLater(string _sMethod, float _fDelay)
        {
            yield return new WaitForSeconds(_fDelay);
            // A name with no such method makes GetMethod return null, so the call throws here;
            // Unity's Invoke logs an error instead.
            GetType().GetMethod(_sMethod, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
        }

    }
}
