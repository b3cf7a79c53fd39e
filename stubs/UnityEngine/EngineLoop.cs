// Stand-in for the engine's player loop (no such class in the engine): the live objects, the
// messages the engine sends by name (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines, deferred Destroy and the playing audio's position. The host
// and the tests drive it with Frame() or Run(frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_aoObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_aoBehaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_aoCoroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_aoPendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_dMessages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Unscaled seconds that one frame lasts.</summary>
        public static float frameTime = 0.02f;

        // ---------------------------------------------------------------- frames

        public static void Run(int _iFrames) { for (int i = 0; i < _iFrames && !Application.quitRequested; i++) Frame(); }

        public static void Frame()
        {
            Time.beginFrame(frameTime);
            AudioSource.s_aoPlayed.RemoveAll(o => o == null || !o.isPlaying);
            foreach (AudioSource o in AudioSource.s_aoPlayed.ToList()) if (o.gameObject.activeInHierarchy) o.advance(Time.unscaledDeltaTime);
            foreach (MonoBehaviour o in snapshot()) if (o.m_bOn && !o.m_bStarted) { o.m_bStarted = true; send(o, "Start"); }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.beginFixedStep();
                foreach (MonoBehaviour o in snapshot()) if (o.m_bOn && o.m_bStarted) send(o, "FixedUpdate");
                resumeCoroutines(c => c.m_oWait is WaitForFixedUpdate);
                Time.endFixedStep();
            }
            foreach (MonoBehaviour o in snapshot()) if (o.m_bOn && o.m_bStarted) send(o, "Update");
            resumeCoroutines(c => !(c.m_oWait is WaitForEndOfFrame) && !(c.m_oWait is WaitForFixedUpdate));
            foreach (MonoBehaviour o in snapshot()) if (o.m_bOn && o.m_bStarted) send(o, "LateUpdate");
            Camera.renderAll();
            resumeCoroutines(c => c.m_oWait is WaitForEndOfFrame);
            // Deferred destroys run here, after rendering and the end-of-frame coroutines, whereas
            // Unity destroys objects after the update loop but before rendering.
            processDestroys();
        }

        /// <summary>Destroys every live object at once and resets time and the quit request.</summary>
        public static void Reset()
        {
            foreach (GameObject o in s_aoObjects.Where(o => o.transform.parent == null).ToList()) destroyNow(o);
            s_aoObjects.Clear(); s_aoBehaviours.Clear(); s_aoCoroutines.Clear(); s_aoPendingDestroy.Clear(); AudioSource.s_aoPlayed.Clear();
            Time.reset();
            Application.quitRequested = false;
        }

        static List<MonoBehaviour> snapshot() { return new List<MonoBehaviour>(s_aoBehaviours); }

        // ---------------------------------------------------------------- objects

        internal static void register(GameObject _o) { s_aoObjects.Add(_o); }
        internal static IEnumerable<GameObject> liveObjects() { return s_aoObjects.Where(o => !o.m_bDestroyed); }

        internal static IEnumerable<Object> findObjects(Type _t, bool _bIncludeInactive)
        {
            foreach (GameObject o in s_aoObjects.ToList())
            {
                if (o.m_bDestroyed || (!_bIncludeInactive && !o.activeInHierarchy)) continue;
                if (_t.IsInstanceOfType(o)) yield return o;
                foreach (Component c in o.componentList.ToList()) if (!c.m_bDestroyed && _t.IsInstanceOfType(c)) yield return c;
            }
        }

        // Brings one behaviour in line with its object's active flag and its enabled flag: Awake
        // once the object is first active, then OnEnable or OnDisable as it turns on or off.
        internal static void refresh(MonoBehaviour _o)
        {
            if (_o.m_bDestroyed) return;
            bool bActive = _o.gameObject.activeInHierarchy;
            if (bActive && !_o.m_bAwoken)
            {
                _o.m_bAwoken = true;
                s_aoBehaviours.Add(_o);
                send(_o, "Awake");
                if (_o.m_bDestroyed) return;
            }
            bool bOn = bActive && _o.enabled && _o.m_bAwoken;
            if (bOn == _o.m_bOn) return;
            _o.m_bOn = bOn;
            if (!bActive) stopCoroutines(_o, null);
            send(_o, bOn ? "OnEnable" : "OnDisable");
        }

        internal static void activateHierarchy(GameObject _o)
        {
            foreach (Component c in _o.componentList.ToList()) if (c is MonoBehaviour b) refresh(b);
            foreach (Transform t in _o.transform) activateHierarchy(t.gameObject);
        }

        // The engine calls its messages whatever their access; the most derived one is called.
        static void send(MonoBehaviour _o, string _sMessage)
        {
            Type tType = _o.GetType();
            if (!s_dMessages.TryGetValue((tType, _sMessage), out MethodInfo m))
            {
                for (Type t = tType; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(_sMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_dMessages[(tType, _sMessage)] = m;
            }
            // The message's return value is dropped, so a Start declared as IEnumerator runs none
            // of its body here, whereas Unity runs it as a coroutine.
            if (m == null) return;
            // As in the engine, a message that throws is logged and the others go on.
            try { m.Invoke(_o, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // ---------------------------------------------------------------- destroy

        internal static void queueDestroy(Object _o, float _fDelay) { s_aoPendingDestroy.Add(new KeyValuePair<Object, float>(_o, Time.time + _fDelay)); }

        static void processDestroys()
        {
            foreach (var kv in s_aoPendingDestroy.ToList())
            {
                if (kv.Value > Time.time) continue;
                s_aoPendingDestroy.Remove(kv);
                destroyNow(kv.Key);
            }
        }

        internal static void destroyNow(Object _o)
        {
            if (_o.m_bDestroyed) return;
            if (_o is GameObject oGO)
            {
                foreach (Transform t in oGO.transform) destroyNow(t.gameObject);
                foreach (Component c in oGO.componentList.ToList()) destroyComponent(c);
                oGO.m_bDestroyed = true;
                oGO.transform.m_bDestroyed = true;
                if (oGO.transform.parent != null) oGO.transform.SetParent(null, false);
                s_aoObjects.Remove(oGO);
            }
            else if (_o is Transform t) destroyNow(t.gameObject);
            else if (_o is Component c) { destroyComponent(c); c.gameObject.componentList.Remove(c); }
            else _o.m_bDestroyed = true;
        }

        static void destroyComponent(Component _c)
        {
            if (_c is Transform) return;
            if (_c is MonoBehaviour b)
            {
                if (b.m_bOn) { b.m_bOn = false; send(b, "OnDisable"); }
                stopCoroutines(b, null);
                if (b.m_bAwoken) send(b, "OnDestroy");
                s_aoBehaviours.Remove(b);
            }
            _c.m_bDestroyed = true;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine startCoroutine(MonoBehaviour _oOwner, IEnumerator _oRoutine)
        {
            var oCoroutine = new Coroutine(_oOwner, _oRoutine);
            s_aoCoroutines.Add(oCoroutine);
            oCoroutine.step();
            return oCoroutine;
        }

        internal static void stopCoroutines(MonoBehaviour _oOwner, IEnumerator _oRoutine)
        {
            foreach (Coroutine c in s_aoCoroutines.ToList())
            {
                if (ReferenceEquals(c.m_oOwner, _oOwner) && (_oRoutine == null || ReferenceEquals(c.m_oRoutine, _oRoutine))) c.stop();
            }
        }

        internal static void forget(Coroutine _c) { s_aoCoroutines.Remove(_c); }

        static void resumeCoroutines(Func<Coroutine, bool> _bPhase)
        {
            foreach (Coroutine c in s_aoCoroutines.ToList())
            {
                // A coroutine steps at most once per Time.frameCount value, so one that yields
                // WaitForFixedUpdate again is skipped by any later fixed step that keeps the same
                // frame count; Unity resumes it after each fixed step.
                if (!c.m_bDone && c.m_iLastStepFrame != Time.frameCount && _bPhase(c) && c.ready()) c.step();
            }
        }
    }
}
