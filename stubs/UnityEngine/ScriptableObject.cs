// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene; CreateInstance
// sends it Awake and OnEnable by name as the engine does.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type _t)
        {
            var o = (ScriptableObject)Activator.CreateInstance(_t, true);
            fillSerializedDefaults(o);
            foreach (string sMessage in new[] { "Awake", "OnEnable" })
            {
                _t.GetMethod(sMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(o, null);
            }
            return o;
        }
    }
}
