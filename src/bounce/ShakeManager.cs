using UnityEngine;

namespace bounce
{
    /// <summary>
    /// Holds the camera shake events that VFXManager plays on a score.
    /// </summary>
    public class ShakeManager : SceneSingleton<ShakeManager>
    {
        public GameObject m_oShakeScoreDunk;
        public GameObject m_oShakeScoreClean;
        public GameObject m_oShakeScore;
    }
}
