using System;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// An action played when its state starts (m_bStartOrEnd) or ends, or by
    /// FENVERIXUtils.playEvents. With m_fTime above 0 it waits that many seconds in
    /// GameStateManager's delayed events first.
    /// </summary>
    public class TimedEvent : FenveRixMonoBehaviour
    {
        public bool m_bStartOrEnd = true;
        public float m_fTime;
        [NonSerialized] public State m_oState;
        bool m_bInitialized;

        void Awake()
        {
            m_oState = GetComponentInParent<State>(true);
        }

        /// <summary>
        /// Runs once, at Start or on the first play, whichever comes first.
        /// </summary>
        protected virtual void initialize() {}

        protected override void Start()
        {
            base.Start();
            initializeOnce();
        }

        void initializeOnce()
        {
            if (m_bInitialized) return;
            m_bInitialized = true;
            initialize();
        }

        public virtual void play()
        {
            initializeOnce();
        }

        public override Color getLineColor() => new Color(0.9f, 0.2f, 0.6f);
    }
}
