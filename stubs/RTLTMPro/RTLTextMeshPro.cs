// Stand-in for RTLTMPro.RTLTextMeshPro, the right-to-left text component: it keeps the text as set
// (OriginalText) and shows it unchanged, since no letters are shaped or drawn.
using UnityEngine;

namespace RTLTMPro
{
    public class RTLTextMeshPro : TMPro.TextMeshProUGUI
    {
        [SerializeField] string m_sOriginalText = "";

        public string OriginalText { get { return m_sOriginalText; } }
        public override string text { get { return base.text; } set { m_sOriginalText = value ?? ""; base.text = value; } }

        /// <summary>Shows the original text again.</summary>
        public void UpdateText() { base.text = m_sOriginalText; }
    }
}
