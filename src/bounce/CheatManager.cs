using System;
using System.Collections.Generic;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    /// <summary>
    /// Scene singleton that maps key names to cheat actions. While every action of
    /// m_asBasicCombination is held its window shows, and pressing a cheat's key runs it.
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

        readonly Dictionary<string, UnityAction> m_dCheats = new Dictionary<string, UnityAction>();

        public void addCheat(string _sKey, UnityAction _oAction) { m_dCheats[_sKey] = _oAction; }

        void Update()
        {
            RewiredManager oInput = SceneSingleton<RewiredManager>.Instance;
            bool bCombination = m_asBasicCombination.Length > 0 && Array.TrueForAll(m_asBasicCombination, oInput.GetActionAnyPlayer);
            m_oWindow.SetActive(bCombination);
            if (!bCombination) return;
            foreach (KeyValuePair<string, UnityAction> oCheat in m_dCheats)
            {
                if (!oInput.GetActionDownAnyPlayer(oCheat.Key)) continue;
                m_oText.text = oCheat.Key;
                oCheat.Value();
            }
        }
    }
}
