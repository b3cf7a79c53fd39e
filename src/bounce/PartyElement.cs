/*
 * Serializable data for one party mode entry: its modifier id, icon, localization keys, the State
 * that runs it, an unlock flag and a tutorial object. The name and description are looked up in
 * the menus_ui table each time they are asked for.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PartyElement{

        public ePartyModifier m_ePartyModifier;
        public Sprite m_oIcon;
        [SerializeField] string m_sName;
        public string m_sDescriptionKey;
        public State m_oState;
        public bool m_bUnlocked = true;
        public GameObject m_oTutorial;

        public string getName()
        {
            return Localization.getTranslation("menus_ui", m_sName);
        }

        public string getDescriptionName()
        {
            return Localization.getTranslation("menus_ui", m_sDescriptionKey);
        }
    }
}
