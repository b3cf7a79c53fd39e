/*
 * Shows or hides a player's award ball and menu trails. Showing the ball mounts it on the
 * character's ball link, puts its whole hierarchy on the requested layer and applies the named
 * appearance.
 */
using UnityEngine;


namespace bounce {
    public class PlayerVisual : Behavior {
        [SerializeField]
        public GameObject m_oBallForAwards;
        [SerializeField]
        public GameObject m_oMenuTrails;

        //------------------------------------------------------
        public void showAwardsBall(bool _bValue, int _iLayer, string _sBall = "") {
            m_oBallForAwards.SetActive(_bValue);
            if(_bValue) {
                // Attach to hand link
                PlayerVisualCharacter oCharacter = GetComponentInChildren<PlayerVisualCharacter>();
                // worldPositionStays false keeps the ball's local pose, placing it relative to the
                // link.
                m_oBallForAwards.transform.SetParent(oCharacter.m_oBallLink, false);

                UnityUtils.setLayerAllHierarchy(m_oBallForAwards, _iLayer);

                // Set ball appearance
                BallEntity.setAppearance(m_oBallForAwards.transform, _sBall);
            }
        }

        //------------------------------------------------------
        public void showAwardsBall(bool _bValue, bool _bDefaultOrUI = true, string _sBall = "") {
            // true picks the default layer and false picks the UI layer.
            showAwardsBall(_bValue, _bDefaultOrUI ? LayerManager.ms_iLayerDefault : LayerManager.ms_iLayerUI, _sBall);
        }

        //------------------------------------------------------
        public void showMenuTrails(bool _bValue) {
            m_oMenuTrails.SetActive(_bValue);
        }
    }
}
