// Stand-in for the engine's animation: an Animator keeps the parameters set on it and plays
// nothing, so its current state does not advance.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_dFloats = new Dictionary<string, float>();

        public void SetFloat(string _sName, float _fValue) { m_dFloats[_sName] = _fValue; }
        public float GetFloat(string _sName) { return m_dFloats.TryGetValue(_sName, out float f) ? f : 0f; }
        /// <summary>Stand-in only: the state last played.</summary>
        public string currentState { get; private set; }
        public void Play(string _sState, int _iLayer = -1, float _fNormalizedTime = float.NegativeInfinity) { currentState = _sState; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _iLayer) { return default; }
        public bool IsInTransition(int _iLayer) { return false; }
    }

    /// <summary>Scripts on animator states; the engine calls them as states are entered.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
