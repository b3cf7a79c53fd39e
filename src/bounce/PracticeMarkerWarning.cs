/*
 * Keeps a screen-edge indicator pointing at a reference point: the chosen player, the ball, or a
 * fixed position. Each update projects the point into canvas coordinates centred on the canvas
 * middle and fades the indicator by its distance from the player's screen position. When the point
 * is off screen, the indicator is pinned inside the nearest edge and rotated toward it. While the
 * point is on screen, the indicator sits on it at zero alpha.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeMarkerWarning : PracticeBehavior
    {
        [SerializeField] float m_fMarginBorder = 40;
        [SerializeField] float m_fMaxDistanceToFadeTo1 = 1650;
        [SerializeField] float m_fMaxDistanceToFadeTo0 = 950;
        [SerializeField] bool m_bUsePlayerAsReferencePosition = true;
        [SerializeField] bool m_bUseBallAsReferencePosition = false;
        [SerializeField, Range(0, 1)] int m_iTeamIndex;
        [SerializeField, Range(0, 2)] int m_iPlayerIndex;
        [SerializeField] Vector3 m_v3ReferencePosition;

        PlayerEntity m_oEventPlayer;
        RectTransform m_oCanvasRect;
        PlayerMarkerIndicator m_oMarkerIndicator;
        Transform m_oReferencePoint;

        public override void activate()
        {
            base.activate();

            // Overrides the serialized margin, so at runtime the indicator is always kept 70 units
            // from the edge.
            m_fMarginBorder = 70;
            m_oEventPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_iTeamIndex].m_aoPlayers[m_iPlayerIndex];
            m_oMarkerIndicator = SceneSingleton<InGameUI>.Instance.GetPracticePlayerMarkerIndicator();
            m_oCanvasRect = SceneSingleton<InGameUI>.Instance.m_oCanvas;

            // The ball is used only when both flags are true. With m_bUsePlayerAsReferencePosition
            // false, a new GameObject is created at m_v3ReferencePosition and destroyed in
            // deactivate.
            if (m_bUsePlayerAsReferencePosition)
            {
                if (m_bUseBallAsReferencePosition)
                {
                    m_oReferencePoint = m_oBall.transform;
                }
                else
                {
                    m_oReferencePoint = m_oEventPlayer.transform;
                }
            }
            else
            {
                m_oReferencePoint = new GameObject("ReferencePoint").transform;
                m_oReferencePoint.position = m_v3ReferencePosition;
            }
        }

        public override void update()
        {
            Vector3 v3MarkerPosition = m_oReferencePoint.position;
            SceneSingleton<InGameUI>.Instance.worldToScreenPointPosition(v3MarkerPosition, out Vector2 v2ScreenPosition);
            // The projected point is treated as normalized 0–1 and recentred; for example, x 1.2
            // on a 1920-wide canvas gives (1.2 − 0.5) × 1920 = 1344.
            v2ScreenPosition -= new Vector2(0.5f, 0.5f);
            v2ScreenPosition.x *= m_oCanvasRect.rect.width;
            v2ScreenPosition.y *= m_oCanvasRect.rect.height;

            Vector3 v3MarkerScreenPos = new Vector3(v2ScreenPosition.x, v2ScreenPosition.y, 0);
            m_oMarkerIndicator.transform.position = v3MarkerScreenPos;

            CheckDistanceToPlayer(m_oMarkerIndicator, m_oEventPlayer.m_vScreenPosition, m_oMarkerIndicator.transform.position);

            if (!IsEntityOnScreen(v3MarkerScreenPos))
            {
                m_oMarkerIndicator.gameObject.SetActive(true);
                Vector3 v3MarkerPos = v3MarkerScreenPos;
                // Continuing that example, 1344 ≥ 960, so x is clamped to 960 − 70 = 890 and the
                // right rotation is applied. Each axis is checked separately, so a corner point
                // clamps both, and the later vertical check sets the final rotation.
                if (v2ScreenPosition.x >= m_oCanvasRect.rect.width / 2)
                {
                    v3MarkerPos.x = m_oCanvasRect.rect.width / 2 - m_fMarginBorder;
                    m_oMarkerIndicator.RotateMarker(Constants.UIrightRotation);
                }
                if (v2ScreenPosition.x <= -m_oCanvasRect.rect.width / 2)
                {
                    v3MarkerPos.x = m_oCanvasRect.rect.width / -2 + m_fMarginBorder;
                    m_oMarkerIndicator.RotateMarker(Constants.UIleftRotation);
                }
                if (v2ScreenPosition.y >= m_oCanvasRect.rect.height / 2)
                {
                    v3MarkerPos.y = m_oCanvasRect.rect.height / 2 - m_fMarginBorder;
                    m_oMarkerIndicator.RotateMarker(Constants.UIupRotation);
                }
                if (v2ScreenPosition.y <= -m_oCanvasRect.rect.height / 2)
                {
                    v3MarkerPos.y = m_oCanvasRect.rect.height / -2 + m_fMarginBorder;
                    m_oMarkerIndicator.RotateMarker(Constants.UIdownRotation);
                }

                m_oMarkerIndicator.transform.position = v3MarkerPos;
            }
            else
            {
                m_oMarkerIndicator.transform.position = v3MarkerScreenPos;
                m_oMarkerIndicator.SetMarkerAlpha(0);
            }
        }

        /// <summary>
        /// Alpha rises linearly between the two distances. With the defaults 950 and 1650, a
        /// distance of 1300 gives (1300 − 950) / 700 = 0.5. Beyond 1650 it is 1 and below 950 it is
        /// 0; exactly 950 matches no branch and keeps 0.
        /// </summary>
        void CheckDistanceToPlayer(PlayerMarkerIndicator marker, Vector2 playerPosition, Vector2 markerPosition)
        {
            float distanceToPlayer = Vector2.Distance(playerPosition, markerPosition);
            float m_fNewAlpha = 0;

            if (distanceToPlayer <= m_fMaxDistanceToFadeTo1 && distanceToPlayer > m_fMaxDistanceToFadeTo0)
            {
                m_fNewAlpha = (distanceToPlayer - m_fMaxDistanceToFadeTo0) / (m_fMaxDistanceToFadeTo1 - m_fMaxDistanceToFadeTo0);
            }
            else if (distanceToPlayer > m_fMaxDistanceToFadeTo1)
            {
                m_fNewAlpha = 1;
            }
            else if (distanceToPlayer < m_fMaxDistanceToFadeTo0)
            {
                m_fNewAlpha = 0;
            }

            marker.SetMarkerAlpha(m_fNewAlpha);
        }

        /// <summary>
        /// A point lying exactly on the half-width or half-height border counts as off screen.
        /// </summary>
        bool IsEntityOnScreen(Vector3 position)
        {
            if (position.x >= m_oCanvasRect.rect.width / 2 || position.x <= -m_oCanvasRect.rect.width / 2 || position.y >= m_oCanvasRect.rect.height / 2 || position.y <= -m_oCanvasRect.rect.height / 2)
            {
                return false;
            }

            return true;
        }

        public override void deactivate()
        {
            base.deactivate();

            // Only the GameObject created in activate is destroyed; a player or ball transform is
            // left alone.
            if (!m_bUsePlayerAsReferencePosition)
            {
                Destroy(m_oReferencePoint.gameObject);
            }

            m_oMarkerIndicator.gameObject.SetActive(false);
        }
    }

}
