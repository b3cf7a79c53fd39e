/*
 * Drives the world-space UI above one player: stamina bar, selection and pass markers, a localized
 * player number and a colored head indicator that trails the head bone. initialize binds the
 * player, and LateUpdate returns early until that has happened. Selecting the player rewrites the
 * number text only when the player id changed, and recolors both markers from m_aoColors by that
 * id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using RTLTMPro;

namespace bounce {
    public class PlayerEntityUI : MonoBehaviour {
        [SerializeField]
        private GameObject m_oCanvas;
        [SerializeField]
        public StaminaBarUI m_oStaminaBarUI = null;
        [SerializeField]
        private GameObject m_oSelectedMarker;
        [SerializeField]
        private GameObject m_oTargetMarker;
        [SerializeField]
        private RTLTextMeshPro m_oPlayerNumber;
        [SerializeField]
        private RTLTextMeshPro m_oPlayerHeadNumber;
        [SerializeField]
        private Image m_oPlayerHeadIcon;
        [SerializeField]
        private Image m_oPlayerColor;
        [SerializeField]
        private RectTransform m_oPlayerIndicator;        
        [SerializeField]
        private string m_sHeadName = "DEF-spine.006";
        [SerializeField]
        private List<Color> m_aoColors = new List<Color>();


        //--------------------------------------------------------------------
        private Transform m_oHeadTransform = null;
        private PlayerEntity m_oPlayer = null;
        private bool m_bShowHeadIcons = false;
        private int m_iLastPlayerId = -1;

        //--------------------------------------------------------------------
        public Color GetPlayerIndicatorSprite(int index)
        {
            // Returns a color, not a sprite, indexed straight into m_aoColors.
            return m_aoColors[index];
        }

        //--------------------------------------------------------------------
        public Color GetPlayerIndicatorColor() {
            return m_oPlayerColor.color;
        }

        //--------------------------------------------------------------------
        public void initialize(PlayerEntity _oPlayer) {
            // Forcing -1 makes the next selection rewrite the number texts even if the id matches
            // the previous player's.
            m_iLastPlayerId = -1;
            m_oStaminaBarUI.setup(_oPlayer);
            // These calls work before m_oPlayer is assigned because the false branch of
            // showSelectedMarker never reads it.
            showSelectedMarker(false);
            showPassMarker(false);
            m_oPlayer = _oPlayer;
        }

        //--------------------------------------------------------------------
        public void showPlayerHeadIndicators(bool bActive)
        {
            m_oPlayerIndicator.gameObject.SetActive(bActive);
            m_bShowHeadIcons = bActive;
        }

        //--------------------------------------------------------------------
        public void showSelectedMarker(bool _bActive) {
            m_oSelectedMarker.SetActive(_bActive);
            // The head indicator follows selection only while head icons are enabled through
            // showPlayerHeadIndicators.
            if( m_bShowHeadIcons )
                m_oPlayerIndicator.gameObject.SetActive(_bActive);

            // To avoid incoherence of states
            if ( _bActive ) {
                showPassMarker(false);
                // Update numbers only if necessary
                if( m_oPlayer.m_iPlayerId != m_iLastPlayerId ) {
                    m_iLastPlayerId = m_oPlayer.m_iPlayerId;

                    string sPlayerInt = getLocPlayerNumber(m_oPlayer.m_iPlayerId);
                    m_oPlayerNumber.text = sPlayerInt;
                    m_oPlayerHeadNumber.text = sPlayerInt;
                }
                // The player id indexes m_aoColors directly, so the list needs an entry for each
                // id, or this throws ArgumentOutOfRangeException.
                m_oPlayerColor.color = m_aoColors[m_oPlayer.m_iPlayerId];
                m_oPlayerHeadIcon.color = m_aoColors[m_oPlayer.m_iPlayerId];
            }
        }

        //--------------------------------------------------------------------
        private string getLocPlayerNumber(int iPlayerId) {
            string sResult;
            // Ids are zero-based, so id 0 maps to "one" and the key "menu_player_one".
            switch(iPlayerId + 1) {
                case 1: sResult = "one"; break;
                case 2: sResult = "two"; break;
                case 3: sResult = "three"; break;
                case 4: sResult = "four"; break;
                default: sResult = ""; break;
            }
            return Localization.getTranslation("menus_ui", "menu_player_" + sResult, false, false);
        }

        //--------------------------------------------------------------------
        public void showPassMarker(bool _bActive) {
            m_oTargetMarker.SetActive(_bActive);
        }

        public void updateUI() {
            m_oStaminaBarUI.update();
        }

        public void LateUpdate() {
            if (m_oPlayer == null)
                return;
            if( m_oHeadTransform == null || !m_oHeadTransform.gameObject.activeInHierarchy ) {
                m_oHeadTransform = UnityUtils.findChild(m_oPlayer.transform, m_sHeadName, 10, true);
            }
            // A root at nearly ground height (y below 0.05) uses a fixed height of 2 above the
            // player's position. Otherwise the marker sits one unit above the head bone.
            Vector3 vPosition = m_oPlayer.transform.position.y < 0.05f ? new Vector3( m_oPlayer.transform.position.x, 2, m_oPlayer.transform.position.z ) : (m_oHeadTransform.position + new Vector3(0, 1.0f, 0));
            // Eases toward the target instead of snapping: at 60 fps the factor is 0.25, closing a
            // quarter of the gap each frame.
            m_oPlayerIndicator.transform.position = Vector3.Lerp(m_oPlayerIndicator.transform.position, vPosition, Time.deltaTime * 15.0f);
            // The world rotation is set each frame so the indicator does not turn with the player.
            m_oPlayerIndicator.rotation = Quaternion.Euler(0, 180, 0);
        }

        //--------------------------------------------------------------------
        public void setActive(bool _bValue)
        {
            m_oCanvas.SetActive(_bValue);
        }
    }
}
