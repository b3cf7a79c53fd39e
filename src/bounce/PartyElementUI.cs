using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    /// <summary>
    /// One selectable modifier tile; the GameObject fields are event roots that FENVERIXUtils plays.
    /// </summary>
    public class PartyElementUI : MonoBehaviour
    {
        public BasicLocalize m_aoLocalize;
        public ePartyModifier m_ePartyModifier;
        public RTLTextMeshPro m_oText;
        public RTLTextMeshPro m_oTextHighlighted;
        public RTLTextMeshPro m_oDescriptionText;
        public GameObject m_oDescriptionPanel;
        public Image m_oImage;
        public GameObject m_oSelector;
        public GameObject m_oBanned;

        public GameObject m_oFocusEvents;
        public GameObject m_oUnfocusEvents;
        public GameObject m_oSelectEvents;
    }
}
