/*
 * Shows a segmented vertical charge bar next to a player on the in-game canvas. startCharging lays
 * the segments out from a HitsManager.ChargingBar and records the player's world position plus the
 * offset from setOffest. updatePosition then holds the bar at that recorded height while its x
 * follows the player's charge-bar screen position, and setValue slides the marker up the bar as
 * the charge grows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class ChargeBarUI : BarUI
    {
        [SerializeField] private GameObject m_oVisual;
        [SerializeField] private System.Collections.Generic.List<RectTransform> m_aoBars;
        [SerializeField] private RectTransform m_tSlider;
        [SerializeField] private Image m_oImageBar;

        private Vector3 m_v3OnEnablePlayerWorldPosition;
        private Vector3 m_v3Offset;

        public void setAccessiblityPattern(bool bSet)
        {
            for (int i = 0; i < m_aoBars.Count; ++i)
            {
                // Each bar needs at least one child, and the first child holds the accessibility
                // pattern.
                m_aoBars[i].transform.GetChild(0).gameObject.SetActive(bSet);
            }
        }

        public void setOffest(Vector2 _v2Offset)
        {
            m_v3Offset = Utils.toVector3xy(_v2Offset);
        }
        public void startCharging(HitsManager.ChargingBar _oChargeBar)
        {
            // The chunk list must be at least as long as m_aoBars. Segment i spans chunk i's
            // start-to-end fraction of the bar's height, and its top and bottom are then set to 0
            // so it fills that span.
            for (int i = 0; i < m_aoBars.Count; ++i)
            {
                Vector2 v2 = m_aoBars[i].anchorMin;
                v2.y = _oChargeBar.m_aoChunks[i].m_fPercentageStart;
                m_aoBars[i].anchorMin = v2;

                v2 = m_aoBars[i].anchorMax;
                v2.y = _oChargeBar.m_aoChunks[i].m_fPercentageEnd;
                m_aoBars[i].anchorMax = v2;

                Utils.setTop(m_aoBars[i], 0);
                Utils.setBottom(m_aoBars[i], 0);
            }

            m_oVisual.SetActive(true);
            m_tSlider.gameObject.SetActive(true);

            // This is captured only once, so later frames keep the height of this starting point
            // even if the player moves.
            m_v3OnEnablePlayerWorldPosition = m_oPlayer.transform.position + m_v3Offset;

            setShowing(true);
            resetSliderColor();
        }

        protected override void updatePosition()
        {
            RectTransform tCanvas = SceneSingleton<InGameUI>.Instance.m_oCanvas;

            Vector2 v2ScreenSpaceCrosshair0;
            SceneSingleton<InGameUI>.Instance.worldToScreenPointPosition(m_v3OnEnablePlayerWorldPosition, out v2ScreenSpaceCrosshair0);

            Vector2 v2ScreenSpace = m_oPlayer.m_vScreenPositionChargeBar;
            v2ScreenSpace.y = v2ScreenSpaceCrosshair0.y;

            if (m_oPlayer.m_oMyTeam.m_bLeftOrRightSide) {
                v2ScreenSpace.x -= .005f;
            } else {
                v2ScreenSpace.x += .005f;
            }

            Rect worldRect = tCanvas.rect;

            // Treats the position as a fraction of the canvas and recentres it on the middle. For
            // example, x 0.75 on a 1920-wide canvas becomes 0.25 * 1920 = 480.
            v2ScreenSpace -= new Vector2(.5f, .5f);

            v2ScreenSpace.x *= worldRect.width;
            v2ScreenSpace.y *= worldRect.height;

            transform.position = v2ScreenSpace;
        }

        public override void setValue(float _fCharge)
        {
            Vector2 v2Pos = m_tSlider.anchoredPosition;
            //from 0 (down) to 1 (up)
            float fSizeDelta = m_tSlider.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
            // A charge of 0.5 on a parent 200 units tall puts the slider at y = 100.
            v2Pos.y = _fCharge * fSizeDelta;
            m_tSlider.anchoredPosition = v2Pos;
        }

        private void resetSliderColor()
        {
            m_oImageBar.color = Color.white;
            m_tSlider.localScale = Vector3.one;
        }

        public void setSliderColor(Color _oColor)
        {
            m_oImageBar.color = _oColor;
            m_tSlider.localScale = Vector3.one * 1.2f;
        }

        public void setOffVisibility()
        {
            setShowing(false);
        }
    }
}
