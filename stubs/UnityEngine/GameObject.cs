// Stand-in for UnityEngine.GameObject: components, the active flag, tags, layers and the searches
// by name and tag over live objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> componentList = new List<Component>();
        bool m_bActiveSelf = true;
        Transform m_oTransform;

        /// <summary>
        /// Any string is taken as a tag here; Unity throws when an undefined tag is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string _sName, params Type[] _aoComponents)
        {
            init(_sName, true);
            foreach (Type t in _aoComponents) AddComponent(t);
        }

        GameObject(string _sName, bool _bActive, bool _bDormant) { init(_sName, _bActive); }

        void init(string _sName, bool _bActive)
        {
            name = _sName;
            m_bActiveSelf = _bActive;
            m_oTransform = (Transform)attachDormant(typeof(Transform));
            EngineLoop.register(this);
        }

        // A clone takes the kind of transform of its source (a RectTransform with its values).
        internal static GameObject createDormant(string _sName, bool _bActive, Transform _oSourceTransform = null)
        {
            var oGO = new GameObject(_sName, _bActive, true);
            if (_oSourceTransform != null && _oSourceTransform.GetType() != typeof(Transform))
            {
                oGO.setTransformType(_oSourceTransform.GetType());
                copySerializedFields(_oSourceTransform, oGO.m_oTransform, new Dictionary<object, object>());
            }
            return oGO;
        }

        // As in the engine, adding a RectTransform replaces the object's Transform.
        void setTransformType(Type _t)
        {
            Transform oNew = (Transform)Activator.CreateInstance(_t, true);
            fillSerializedDefaults(oNew);
            oNew.attach(this);
            m_oTransform.handOver(oNew);
            componentList[componentList.IndexOf(m_oTransform)] = oNew;
            m_oTransform = oNew;
        }

        public Transform transform { get { return m_oTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_bActiveSelf; } }
        public bool activeInHierarchy { get { return !m_bDestroyed && m_bActiveSelf && (m_oTransform.parent == null || m_oTransform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string _sTag) { return tag == _sTag; }

        public void SetActive(bool _bValue)
        {
            if (m_bActiveSelf == _bValue) return;
            m_bActiveSelf = _bValue;
            EngineLoop.activateHierarchy(this);
        }

        // ---------------------------------------------------------------- components

        internal Component attachDormant(Type _t)
        {
            Component oComponent = (Component)Activator.CreateInstance(_t, true);
            fillSerializedDefaults(oComponent);
            oComponent.attach(this);
            componentList.Add(oComponent);
            return oComponent;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type _t)
        {
            if (typeof(Transform).IsAssignableFrom(_t))
            {
                if (!_t.IsInstanceOfType(m_oTransform)) setTransformType(_t);
                return m_oTransform;
            }
            foreach (RequireComponent r in _t.GetCustomAttributes<RequireComponent>(true))
            {
                // Only the first type of each RequireComponent is read here, while Unity's
                // attribute can name up to three and adds each missing one.
                foreach (Type tRequired in new[] { r.m_Type0 })
                {
                    if (tRequired != null && GetComponent(tRequired) == null) AddComponent(tRequired);
                }
            }
            Component oComponent = attachDormant(_t);
            if (oComponent is MonoBehaviour oBehaviour) EngineLoop.refresh(oBehaviour);
            return oComponent;
        }

        IEnumerable<Component> live(Type _t) { return componentList.Where(c => !c.m_bDestroyed && _t.IsInstanceOfType(c)); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type _t) { return live(_t).FirstOrDefault(); }
        public bool TryGetComponent<T>(out T _oComponent) { _oComponent = GetComponent<T>(); return _oComponent != null; }
        public T[] GetComponents<T>() { return live(typeof(T)).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool _bIncludeInactive = false) { return GetComponentsInChildren<T>(_bIncludeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool _bIncludeInactive = false)
        {
            var aoResult = new List<T>();
            collect(this, typeof(T), _bIncludeInactive, aoResult);
            return aoResult.ToArray();
        }
        static void collect<T>(GameObject _oGO, Type _t, bool _bIncludeInactive, List<T> _aoResult)
        {
            if (!_bIncludeInactive && !_oGO.activeInHierarchy) return;
            _aoResult.AddRange(_oGO.live(_t).Cast<T>());
            foreach (Transform oChild in _oGO.transform) collect(oChild.gameObject, _t, _bIncludeInactive, _aoResult);
        }

        public T GetComponentInParent<T>(bool _bIncludeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!_bIncludeInactive && !t.gameObject.activeInHierarchy) continue;
                T oFound = t.gameObject.GetComponent<T>();
                if (oFound != null) return oFound;
            }
            return default;
        }

        // ---------------------------------------------------------------- searches

        public static GameObject Find(string _sName)
        {
            if (_sName.Contains('/'))
            {
                string[] asParts = _sName.TrimStart('/').Split('/', 2);
                foreach (GameObject oRoot in EngineLoop.liveObjects().Where(o => o.transform.parent == null && o.name == asParts[0] && o.activeInHierarchy))
                {
                    Transform oFound = oRoot.transform.Find(asParts[1]);
                    if (oFound != null && oFound.gameObject.activeInHierarchy) return oFound.gameObject;
                }
                return null;
            }
            return EngineLoop.liveObjects().FirstOrDefault(o => o.name == _sName && o.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string _sTag) { return FindGameObjectsWithTag(_sTag).FirstOrDefault(); }
        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string _sTag)
        {
            return EngineLoop.liveObjects().Where(o => o.tag == _sTag && o.activeInHierarchy).ToArray();
        }
    }
}
