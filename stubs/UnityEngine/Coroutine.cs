// Stand-in for UnityEngine.Coroutine and the yield instructions: a coroutine steps on until its
// current instruction says it may go on (frame loop in EngineLoop).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_oOwner;
        internal readonly IEnumerator m_oRoutine;
        internal object m_oWait;
        internal float m_fResumeAt;
        internal int m_iLastStepFrame;
        internal bool m_bDone;

        internal Coroutine(MonoBehaviour _oOwner, IEnumerator _oRoutine) { m_oOwner = _oOwner; m_oRoutine = _oRoutine; }

        internal void step()
        {
            m_iLastStepFrame = Time.frameCount;
            // An exception from the routine is not caught here and leaves step; Unity logs such an
            // exception and ends the coroutine.
            if (!m_oRoutine.MoveNext()) { stop(); return; }
            m_oWait = m_oRoutine.Current;
            if (m_oWait is WaitForSeconds s) m_fResumeAt = Time.time + s.m_fSeconds;
            else if (m_oWait is IEnumerator e && !(m_oWait is CustomYieldInstruction)) m_oWait = EngineLoop.startCoroutine(m_oOwner, e);
        }

        internal bool ready()
        {
            switch (m_oWait)
            {
                case WaitForSeconds _: return Time.time >= m_fResumeAt;
                case Coroutine c: return c.m_bDone;
                case CustomYieldInstruction c: return !c.keepWaiting;
                default: return true;
            }
        }

        internal void stop() { m_bDone = true; EngineLoop.forget(this); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_fSeconds;
        public WaitForSeconds(float _fSeconds) { m_fSeconds = _fSeconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_fEnd;
        public WaitForSecondsRealtime(float _fSeconds) { m_fEnd = Time.realtimeSinceStartup + _fSeconds; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_fEnd; } }
    }
}
