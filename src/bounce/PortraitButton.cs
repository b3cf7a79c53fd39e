/*
 * Holds a roster portrait's serialized UI references and the avatar id set at runtime. SetHovered
 * swaps the nickname's font material between the normal and selected materials.
 */
using UnityEngine;
using RTLTMPro;
using TMPro;

namespace bounce
{
	public class PortraitButton : MonoBehaviour
	{
        [SerializeField]
        public SuperAvatar m_oAvatar;
        [SerializeField]
        public GameObject m_oFavorite;
        [SerializeField]
        public TMP_Text m_oName;
        [SerializeField]
        public RTLTextMeshPro m_oNickname;
        [SerializeField]
        public Animator m_oAnimator;

        [SerializeField]
        private Material m_oFont;
        [SerializeField]
        private Material m_oFontSelected;


        /// <summary>
        /// NonSerialized, so Unity neither saves nor restores it, and it starts at 0.
        /// </summary>
        [System.NonSerialized]
        public int m_iAvatarId = 0; // Player's avatar id, if any 

		public void SetHovered(bool bHovered)
		{
			m_oNickname.fontMaterial = bHovered ? m_oFontSelected : m_oFont;
		}
	}
}
