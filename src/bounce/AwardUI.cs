/*
 * Holds the text fields and avatar anchor that an award display fills in.
 */
using UnityEngine;
using RTLTMPro;

namespace bounce
{
    public class AwardUI : MonoBehaviour
    {
        public RTLTextMeshPro   m_oPlayer;
        public RTLTextMeshPro   m_oTitle;
        public RTLTextMeshPro   m_oStat;
        public Transform        m_oAvatarPosition;
    }
}
