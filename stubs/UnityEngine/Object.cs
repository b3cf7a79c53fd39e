// Stand-in for UnityEngine.Object: names, Unity's fake null after Destroy, Instantiate (a clone of
// the serialized fields of a whole hierarchy) and the searches over live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has InstanceID, which sorts the results. FindObjectsByType here ignores the mode
    /// and returns objects in the order findObjects yields them.
    /// </summary>
    public enum FindObjectsSortMode { None }

    public class Object
    {
        static int s_iNextId = 1;
        readonly int m_iId = s_iNextId++;
        string m_sName = "";
        internal bool m_bDestroyed;

        public virtual string name { get { return m_sName; } set { m_sName = value ?? ""; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object _o) { return _o is Object o ? this == o : _o == null && m_bDestroyed; }
        public override int GetHashCode() { return m_iId; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object _a, Object _b)
        {
            bool bANull = ReferenceEquals(_a, null) || _a.m_bDestroyed;
            bool bBNull = ReferenceEquals(_b, null) || _b.m_bDestroyed;
            if (bANull || bBNull) return bANull && bBNull;
            return ReferenceEquals(_a, _b);
        }
        public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
        public static implicit operator bool(Object _o) { return _o != null; }

        // ---------------------------------------------------------------- destroy

        public static void Destroy(Object _o, float _fDelay = 0f) { if (!ReferenceEquals(_o, null)) EngineLoop.queueDestroy(_o, _fDelay); }
        public static void DestroyImmediate(Object _o) { if (!ReferenceEquals(_o, null)) EngineLoop.destroyNow(_o); }

        // ---------------------------------------------------------------- searches

        public static T FindFirstObjectByType<T>() where T : Object { return EngineLoop.findObjects(typeof(T), false).OfType<T>().FirstOrDefault(); }
        public static T FindAnyObjectByType<T>() where T : Object { return FindFirstObjectByType<T>(); }
        public static T[] FindObjectsByType<T>(FindObjectsSortMode _eSort) where T : Object { return EngineLoop.findObjects(typeof(T), false).OfType<T>().ToArray(); }

        // ---------------------------------------------------------------- instantiate

        public static T Instantiate<T>(T _oOriginal) where T : Object { return (T)clone(_oOriginal, null, true); }
        public static T Instantiate<T>(T _oOriginal, Transform _oParent) where T : Object { return (T)clone(_oOriginal, _oParent, false); }
        public static T Instantiate<T>(T _oOriginal, Transform _oParent, bool _bWorldPositionStays) where T : Object { return (T)clone(_oOriginal, _oParent, _bWorldPositionStays); }
        public static T Instantiate<T>(T _oOriginal, Vector3 _vPosition, Quaternion _qRotation, Transform _oParent = null) where T : Object
        {
            T oClone = (T)clone(_oOriginal, _oParent, true);
            Transform oTransform = oClone is GameObject oGO ? oGO.transform : ((Component)(Object)oClone).transform;
            oTransform.SetPositionAndRotation(_vPosition, _qRotation);
            return oClone;
        }

        static Object clone(Object _oOriginal, Transform _oParent, bool _bWorldPositionStays)
        {
            if (_oOriginal == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (_oOriginal is ScriptableObject)
            {
                Object oCopy = (Object)Activator.CreateInstance(_oOriginal.GetType());
                var dMap = new Dictionary<object, object>();
                copySerializedFields(_oOriginal, oCopy, dMap);
                oCopy.name = _oOriginal.name + "(Clone)";
                return oCopy;
            }
            GameObject oSourceGO = _oOriginal is GameObject o ? o : ((Component)_oOriginal).gameObject;
            var dClones = new Dictionary<object, object>();
            GameObject oRoot = cloneHierarchy(oSourceGO, dClones);
            foreach (var kv in dClones.ToList())
            {
                if (kv.Key is Component oSrc && !(kv.Key is Transform)) copySerializedFields(oSrc, (Object)kv.Value, dClones);
            }
            oRoot.name = oSourceGO.name + "(Clone)";
            oRoot.transform.setLocal(oSourceGO.transform.localPosition, oSourceGO.transform.localRotation, oSourceGO.transform.localScale);
            if (_oParent != null)
            {
                if (_bWorldPositionStays)
                {
                    Vector3 vPos = oSourceGO.transform.position; Quaternion qRot = oSourceGO.transform.rotation;
                    oRoot.transform.SetParent(_oParent, false);
                    oRoot.transform.SetPositionAndRotation(vPos, qRot);
                }
                else oRoot.transform.SetParent(_oParent, false);
            }
            EngineLoop.activateHierarchy(oRoot);
            return _oOriginal is GameObject ? oRoot : (Object)dClones[_oOriginal];
        }

        static GameObject cloneHierarchy(GameObject _oSource, Dictionary<object, object> _dClones)
        {
            GameObject oGO = GameObject.createDormant(_oSource.name, _oSource.activeSelf, _oSource.transform);
            oGO.tag = _oSource.tag;
            oGO.layer = _oSource.layer;
            _dClones[_oSource] = oGO;
            _dClones[_oSource.transform] = oGO.transform;
            oGO.transform.setLocal(_oSource.transform.localPosition, _oSource.transform.localRotation, _oSource.transform.localScale);
            foreach (Component oComponent in _oSource.componentList)
            {
                if (oComponent is Transform) continue;
                Component oCopy = oGO.attachDormant(oComponent.GetType());
                if (oComponent is Behaviour b) ((Behaviour)oCopy).setEnabledSilently(b.enabled);
                _dClones[oComponent] = oCopy;
            }
            foreach (Transform oChild in _oSource.transform)
            {
                GameObject oChildCopy = cloneHierarchy(oChild.gameObject, _dClones);
                oChildCopy.transform.SetParent(oGO.transform, false);
            }
            return oGO;
        }

        // Copies what the engine would serialize: public or [SerializeField] fields that are not
        // [NonSerialized], of serializable types. References into the cloned hierarchy point at
        // the clones; serializable plain classes, arrays and lists are copied by value.
        internal static void copySerializedFields(object _oSource, object _oTarget, Dictionary<object, object> _dMap)
        {
            for (Type t = _oSource.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!isSerialized(f)) continue;
                    f.SetValue(_oTarget, copyValue(f.GetValue(_oSource), _dMap));
                }
            }
        }

        // The engine's serializer leaves no serialized string, array, list or plain serializable
        // object null: a component added or loaded holds empty ones.
        internal static void fillSerializedDefaults(object _o, int _iDepth = 0)
        {
            // Filling stops at depth 8, short of the engine serializer's depth limit of 10.
            if (_iDepth > 7) return;
            for (Type t = _o.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!isSerialized(f) || f.GetValue(_o) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType) continue;
                    Type tField = f.FieldType;
                    object oValue = tField == typeof(string) ? "" : tField.IsArray ? Array.CreateInstance(tField.GetElementType(), 0) : newInstance(tField);
                    f.SetValue(_o, oValue);
                    if (!(oValue is string) && !(oValue is IEnumerable)) fillSerializedDefaults(oValue, _iDepth + 1);
                }
            }
        }

        static object newInstance(Type _t)
        {
            return _t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(_t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(_t);
        }

        static bool isSerialized(FieldInfo _f)
        {
            if (_f.IsInitOnly || _f.IsLiteral || _f.IsNotSerialized) return false;
            if (!_f.IsPublic && _f.GetCustomAttribute<SerializeField>() == null) return false;
            return isSerializableType(_f.FieldType);
        }

        static bool isSerializableType(Type _t)
        {
            if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string) || typeof(Object).IsAssignableFrom(_t)) return true;
            // Nested collections pass this check, such as int[][], int[,] or a List of int[], yet
            // the engine serializes none of them.
            if (_t.IsArray) return isSerializableType(_t.GetElementType());
            if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return isSerializableType(_t.GetGenericArguments()[0]);
            // Any struct passes here, with or without [Serializable]; the engine serializes a
            // custom struct only when it is marked [Serializable].
            if (_t.IsValueType) return true;
            return _t.IsClass && !_t.IsAbstract && _t.IsSerializable && !typeof(Delegate).IsAssignableFrom(_t) && !typeof(IDictionary).IsAssignableFrom(_t);
        }

        static object copyValue(object _o, Dictionary<object, object> _dMap)
        {
            if (_o == null || _o is string || _o.GetType().IsPrimitive || _o.GetType().IsEnum) return _o;
            if (_o is Object oUnity) return _dMap.TryGetValue(oUnity, out object oMapped) ? oMapped : oUnity;
            Type t = _o.GetType();
            // A struct is returned as it is. Lists, arrays or hierarchy objects it refers to stay
            // shared with the original and are neither copied nor remapped to their clones, as the
            // engine serializer would do field by field.
            if (t.IsValueType) return _o;
            // A plain object already copied is reused from the map, so two fields that share one
            // instance also share its copy, and cycles end here; the engine serializer copies each
            // such field separately and stops at its depth limit.
            if (_dMap.TryGetValue(_o, out object oDone)) return oDone;
            if (_o is Array aSource)
            {
                Array aCopy = Array.CreateInstance(t.GetElementType(), aSource.Length);
                _dMap[_o] = aCopy;
                for (int i = 0; i < aSource.Length; i++) aCopy.SetValue(copyValue(aSource.GetValue(i), _dMap), i);
                return aCopy;
            }
            if (_o is IList lSource)
            {
                IList lCopy = (IList)Activator.CreateInstance(t);
                _dMap[_o] = lCopy;
                foreach (object oItem in lSource) lCopy.Add(copyValue(oItem, _dMap));
                return lCopy;
            }
            object oCopy = newInstance(t);
            _dMap[_o] = oCopy;
            copySerializedFields(_o, oCopy, _dMap);
            return oCopy;
        }
    }
}
