using System;
using bounce;
using UnityEngine;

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
    }

    /// <summary>Counts its plays.</summary>
    class CountingEvent : TimedEvent
    {
        public int m_iPlays;
        public override void play() { base.play(); m_iPlays++; }
    }
}
