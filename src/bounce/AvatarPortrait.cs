/*
 * Holds a serialized portrait camera and a texture field. Nothing in this class assigns the
 * texture, and initialize is empty.
 */
using Rewired;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class AvatarPortrait : MonoBehaviour
    {
       [SerializeField] private Camera m_oPortraitCamera;
        private Texture m_oPortraitTexture;
        public void initialize()
        {

        }

        public Texture getPortraitTexture()
        {
            return m_oPortraitTexture;
        }
    }
}
