using RTLTMPro;
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    /// <summary>
    /// Scene singleton meant to map key names to cheat actions.
    /// </summary>
    public class CheatManager : SceneSingleton<CheatManager>
    {
        public string[] m_asBasicCombination;
        public GameObject m_oWindow;
        public RTLTextMeshPro m_oText;

        #region HOOKS
        public override void Awake()
        {
            base.Awake();
            // Clears the text at startup; m_oText must be assigned in the scene or this throws.
            m_oText.text = "";
        }
        #endregion HOOKS

        public void addCheat(string _sKey, UnityAction _oAction) { }

        void Update()
        {
        }
    }
}
