// Stand-in for the engine's animation (Animator, AnimatorStateInfo, StateMachineBehaviour): an
// Animator keeps its parameters, the state last played on each layer and the layer weights, and
// plays no clip. With no clips, every state lasts STATE_LENGTH seconds: its normalized time grows
// with game time (Time.time) from when it was entered, plus the time given to Update.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>Stand-in only: the length in seconds of every state, as there are no clips.</summary>
        internal const float STATE_LENGTH = 1f;

        class Layer
        {
            public string m_sName;
            public float m_fWeight;
            public int m_iState;
            public float m_fEnteredAt;
            public float m_fStartTime;
        }

        readonly List<Layer> m_aoLayers = new List<Layer>();
        readonly Dictionary<int, float> m_dFloats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_dInts = new Dictionary<int, int>();
        readonly HashSet<int> m_aiTriggers = new HashSet<int>();
        float m_fUpdatedTime;

        public Animator() { m_aoLayers.Add(new Layer { m_sName = "Base Layer", m_fWeight = 1f, m_fEnteredAt = clock }); }

        /// <summary>The animator's own clock: game time plus what Update has added.</summary>
        float clock { get { return Time.time + m_fUpdatedTime; } }

        // ================================================================ //
        // PARAMETERS
        // ================================================================ //

        /// <summary>A stable 32-bit hash of the name (FNV-1a over its UTF-8 bytes).</summary>
        public static int StringToHash(string _sName)
        {
            uint uHash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(_sName ?? "")) uHash = (uHash ^ b) * 16777619;
            return unchecked((int)uHash);
        }

        public void SetFloat(string _sName, float _fValue) { SetFloat(StringToHash(_sName), _fValue); }
        public void SetFloat(int _iId, float _fValue) { m_dFloats[_iId] = _fValue; }
        public float GetFloat(string _sName) { return m_dFloats.TryGetValue(StringToHash(_sName), out float f) ? f : 0f; }
        public void SetInteger(int _iId, int _iValue) { m_dInts[_iId] = _iValue; }

        // A trigger stays set until a transition uses it; there are no transitions here, so it
        // stays set until ResetTrigger or Rebind.
        public void SetTrigger(string _sName) { SetTrigger(StringToHash(_sName)); }
        public void SetTrigger(int _iId) { m_aiTriggers.Add(_iId); }
        public void ResetTrigger(int _iId) { m_aiTriggers.Remove(_iId); }

        // ================================================================ //
        // STATES
        // ================================================================ //

        public void Play(string _sState, int _iLayer = -1, float _fNormalizedTime = float.NegativeInfinity) { Play(StringToHash(_sState), _iLayer, _fNormalizedTime); }

        /// <summary>Layer -1 is the first layer. Without a time, a state already playing goes on and
        /// another starts at 0.</summary>
        public void Play(int _iStateHash, int _iLayer = -1, float _fNormalizedTime = float.NegativeInfinity)
        {
            Layer oLayer = layer(_iLayer < 0 ? 0 : _iLayer);
            if (oLayer == null) return;
            if (float.IsNegativeInfinity(_fNormalizedTime))
            {
                if (oLayer.m_iState == _iStateHash) return;
                _fNormalizedTime = 0f;
            }
            oLayer.m_iState = _iStateHash;
            oLayer.m_fStartTime = _fNormalizedTime;
            oLayer.m_fEnteredAt = clock;
        }

        /// <summary>No blending is done: the state is entered at once, as Play does.</summary>
        public void CrossFade(string _sState, float _fNormalizedTransitionDuration) { Play(StringToHash(_sState)); }
        public void CrossFade(int _iStateHash, float _fNormalizedTransitionDuration, int _iLayer = -1, float _fNormalizedTimeOffset = float.NegativeInfinity)
        {
            Play(_iStateHash, _iLayer, _fNormalizedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _iLayer)
        {
            Layer oLayer = layer(_iLayer);
            if (oLayer == null) return default;
            return new AnimatorStateInfo
            {
                shortNameHash = oLayer.m_iState,
                normalizedTime = oLayer.m_fStartTime + (clock - oLayer.m_fEnteredAt) / STATE_LENGTH,
                length = STATE_LENGTH,
            };
        }

        public bool IsInTransition(int _iLayer) { return false; }

        /// <summary>Advances every layer's state by the given seconds.</summary>
        public void Update(float _fDeltaTime) { m_fUpdatedTime += _fDeltaTime; }

        /// <summary>Playback recording is not kept, so there is nothing to stop.</summary>
        public void StopPlayback() { }

        /// <summary>Back to the start: parameters and triggers cleared, every layer in its default
        /// state from time 0, layer weights at their defaults.</summary>
        public void Rebind()
        {
            m_dFloats.Clear(); m_dInts.Clear(); m_aiTriggers.Clear();
            for (int i = 0; i < m_aoLayers.Count; i++)
            {
                m_aoLayers[i].m_iState = 0;
                m_aoLayers[i].m_fStartTime = 0f;
                m_aoLayers[i].m_fEnteredAt = clock;
                m_aoLayers[i].m_fWeight = i == 0 ? 1f : 0f;
            }
        }

        // ================================================================ //
        // LAYERS
        // ================================================================ //

        Layer layer(int _iLayer) { return _iLayer >= 0 && _iLayer < m_aoLayers.Count ? m_aoLayers[_iLayer] : null; }

        /// <summary>The controller that would list the layers is not here, so a layer is made (with
        /// weight 0) the first time it is named; the first layer is "Base Layer".</summary>
        public int GetLayerIndex(string _sLayerName)
        {
            int iIndex = m_aoLayers.FindIndex(o => o.m_sName == _sLayerName);
            if (iIndex >= 0) return iIndex;
            m_aoLayers.Add(new Layer { m_sName = _sLayerName, m_fEnteredAt = clock });
            return m_aoLayers.Count - 1;
        }

        public void SetLayerWeight(int _iLayer, float _fWeight) { Layer o = layer(_iLayer); if (o != null) o.m_fWeight = _fWeight; }
        public float GetLayerWeight(int _iLayer) { Layer o = layer(_iLayer); return o != null ? o.m_fWeight : 0f; }
    }

    /// <summary>Scripts on animator states; the engine calls them as states are entered.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
