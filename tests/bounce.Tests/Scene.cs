using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using bounce;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace bounce.Tests
{
    /// <summary>
    /// Builds objects as a scene would hand them in: under an inactive root, so that fields are set
    /// before Awake, then switched on.
    /// </summary>
    static class Scene
    {
        public static GameObject root(string _sName)
        {
            EngineLoop.Reset();
            var oRoot = new GameObject(_sName);
            oRoot.SetActive(false);
            return oRoot;
        }

        public static GameObject child(GameObject _oParent, string _sName)
        {
            var o = new GameObject(_sName);
            o.transform.SetParent(_oParent.transform, false);
            return o;
        }

        public static T add<T>(GameObject _o, Action<T> _oSetup = null) where T : Component
        {
            T oComponent = _o.AddComponent<T>();
            _oSetup?.Invoke(oComponent);
            return oComponent;
        }

        /// <summary>The root GameStateManager, driven by an AutoUpdateMachine, with its EventManager.</summary>
        public static GameStateManager gameStateManager(GameObject _oRoot)
        {
            add<EventManager>(child(_oRoot, "EventManager"));
            GameStateManager oManager = add<GameStateManager>(_oRoot);
            add<AutoUpdateMachine>(_oRoot, o => o.m_oTarget = new FENVERIXComponentStateMachine { m_oComponent = oManager });
            return oManager;
        }

        public static State state(GameObject _oParent, string _sName, int _iPriority = 0)
        {
            return add<State>(child(_oParent, _sName), o => o.m_iInterruptPriority = _iPriority);
        }

        // ================================================================ //
        // SERIALIZED FIELDS
        // ================================================================ //

        const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A field of _o, private ones of base classes too, as the scene's serializer sees it.</summary>
        public static FieldInfo field(object _o, string _sField)
        {
            for (Type t = _o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(_sField, FIELDS);
                if (f != null) return f;
            }
            throw new MissingFieldException(_o.GetType().Name, _sField);
        }

        /// <summary>Sets a serialized field as the scene hands it in.</summary>
        public static void set(object _o, string _sField, object _oValue) { field(_o, _sField).SetValue(_o, _oValue); }

        public static void setAll(object _o, params (string, object)[] _aoFields)
        {
            foreach ((string sName, object oValue) in _aoFields) set(_o, sName, oValue);
        }

        public static T get<T>(object _o, string _sField) { return (T)field(_o, _sField).GetValue(_o); }

        /// <summary>
        /// Gives every serialized reference of _o to a plain engine object that is still empty (a
        /// GameObject, a Transform, an engine or text component) an object of its own below _o,
        /// named after the field, as the scene's plain pieces would be.
        /// </summary>
        public static void fill(Component _o) { fill(_o, new string[0]); }

        public static void fill(Component _o, params string[] _asSkip)
        {
            for (Type t = _o.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(FIELDS))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || _asSkip.Contains(f.Name)) continue;
                    Type tField = f.FieldType;
                    if (!isPlain(tField) || (f.GetValue(_o) is UnityEngine.Object oValue && oValue != null)) continue;
                    GameObject oChild = tField == typeof(RectTransform) || typeof(Graphic).IsAssignableFrom(tField) || typeof(Selectable).IsAssignableFrom(tField)
                        ? new GameObject(f.Name, typeof(RectTransform)) : new GameObject(f.Name);
                    oChild.transform.SetParent(_o.transform, false);
                    f.SetValue(_o, tField == typeof(GameObject) ? oChild : tField == typeof(Transform) || tField == typeof(RectTransform) ? oChild.transform : (object)oChild.AddComponent(tField));
                }
            }
        }

        /// <summary>The commentator as the scene holds it: its narrator has an English dictionary.</summary>
        public static void narrator(CommentatorManager _o)
        {
            NarratorLanguageSelector oSelector = ScriptableObject.CreateInstance<NarratorLanguageSelector>();
            set(oSelector, "oNarrationDictionary", new List<Pair<string, NarrationDicctionary>> { new Pair<string, NarrationDicctionary>("enUS", ScriptableObject.CreateInstance<NarrationDicctionary>()) });
            set(_o, "oNarratorLanguageSelector", oSelector);
        }

        static bool isPlain(Type _t)
        {
            if (_t == typeof(GameObject) || _t == typeof(Transform) || _t == typeof(RectTransform)) return true;
            if (!typeof(Component).IsAssignableFrom(_t) || _t.IsAbstract) return false;
            string sNamespace = _t.Namespace ?? "";
            return sNamespace.StartsWith("UnityEngine") || sNamespace == "TMPro" || sNamespace == "RTLTMPro";
        }
    }

    /// <summary>
    /// A fresh folder for the save (BOUNCE_DATA) while it lives; Dispose deletes it and gives
    /// BOUNCE_DATA its old value back.
    /// </summary>
    sealed class DataFolder : IDisposable
    {
        readonly string m_sOld = Environment.GetEnvironmentVariable("BOUNCE_DATA");
        public readonly string m_sPath = Path.Combine(Path.GetTempPath(), "bounce_" + Guid.NewGuid().ToString("N"));

        public DataFolder() { Environment.SetEnvironmentVariable("BOUNCE_DATA", m_sPath); }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("BOUNCE_DATA", m_sOld);
            if (Directory.Exists(m_sPath)) Directory.Delete(m_sPath, true);
        }
    }

    /// <summary>Counts its plays.</summary>
    class CountingEvent : TimedEvent
    {
        public int m_iPlays;
        public override void play() { base.play(); m_iPlays++; }
    }
}
