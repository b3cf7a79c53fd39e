/*
 * Places markers at the screen border for human players whose position falls outside the canvas.
 * activate pairs each player from GameplayManager with the indicator at the same index in
 * InGameUI's list; update then maps each active, non-CPU player into canvas-centred coordinates,
 * hides the marker while the player is inside the canvas rectangle, and otherwise shows it clamped
 * to the nearest edge, rotated toward that edge, with an alpha set from its distance to the canvas
 * centre. deactivate hides every indicator in the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class PlayerMarkerUI : StateMachine
    {
        /// <summary>
        /// Inset, in canvas units, between a clamped marker and the canvas edge.
        /// </summary>
        [SerializeField] private float m_fMarginBorder = 40;
        /// <summary>
        /// Distance from the canvas centre at or above which the marker alpha is 1.
        /// </summary>
        [SerializeField] private float m_fMaxDistanceToFadeTo1 = 1650;
        /// <summary>
        /// Distance at or below which alpha is 0; between this and the value above, alpha rises
        /// linearly.
        /// </summary>
        [SerializeField] private float m_fMaxDistanceToFadeTo0 = 950;

        private RectTransform m_aoCanvas;

        /// <summary>
        /// Maps each indicator to the player it tracks; filled in activate and only read
        /// afterwards.
        /// </summary>
        private Dictionary<PlayerMarkerIndicator, PlayerEntity> m_aoMarkersByPlayerEntity = new Dictionary<PlayerMarkerIndicator, PlayerEntity>();

        /// <summary>
        /// Converts a zero-based player id to a localized label by adding 1 and choosing a key
        /// suffix: id 0 looks up menu_player_one and id 3 looks up menu_player_four, while ids
        /// outside 0 to 3 take the default branch.
        /// </summary>
        private string getLocPlayerNumber(int iPlayerId)
        {
            string sId;
            switch (iPlayerId + 1)
            {
                case 1:
                    sId = "one";
                    break;
                case 2:
                    sId = "two";
                    break;
                case 3:
                    sId = "three";
                    break;
                case 4:
                    sId = "four";
                    break;
                default:
                    sId = "";
                    break;
            }

            return Localization.getTranslation("menus_ui", "menu_player_" + sId);
        }

        public override void activate()
        {
            base.activate();
            m_aoCanvas = SceneSingleton<InGameUI>.Instance.m_oCanvas;

            List<PlayerMarkerIndicator> markerIndicators = SceneSingleton<InGameUI>.Instance.GetPlayerMarkerIndicators();
            // The indicator list must hold at least as many entries as there are players, since
            // the index advances once per player.
            int iIndex = 0;
            foreach (PlayerEntity oPlayer in StateMachineSingleton<GameplayManager>.Instance.GetPlayerEntities())
            {
                PlayerMarkerIndicator marker = markerIndicators[iIndex];
                // Indexer assignment overwrites an existing entry instead of throwing if activate
                // runs again with the same markers.
                m_aoMarkersByPlayerEntity[marker] = oPlayer;

                iIndex++;
            }
        }

        public override void update()
        {
            foreach (var aoMarkerPlayer in m_aoMarkersByPlayerEntity)
            {
                PlayerEntity player = aoMarkerPlayer.Value;
                PlayerMarkerIndicator marker = aoMarkerPlayer.Key;
                // Inactive players are skipped, so their marker keeps whatever state an earlier
                // frame left it in.
                if (player.gameObject.activeSelf)
                {
                    if (player.isCpuControlled())
                    {
                        //Hacemos que este componente desaparezca si el jugador es cpu
                        marker.gameObject.SetActive(false);
                    }
                    else
                    {

                        // Text and colour are reapplied every frame, so a changed id or indicator
                        // colour shows up at once.
                        marker.SetMarkerText(getLocPlayerNumber(player.m_iPlayerId));
                        marker.SetMarkerColor(player.m_oEntityUI.GetPlayerIndicatorColor());

                        //Get del la posición del player en local dentro del Canvas
                        Vector2 worldPosition;
                        SceneSingleton<InGameUI>.Instance.worldToScreenPointPosition(player.transform.position, out worldPosition);
                        // Treats the returned point as running 0 to 1 across the screen and
                        // recentres it on the canvas: x 0.75 on an 800-wide canvas becomes 0.25 ×
                        // 800 = 200.
                        worldPosition -= new Vector2(0.5f, 0.5f);

                        worldPosition.x *= m_aoCanvas.rect.width;
                        worldPosition.y *= m_aoCanvas.rect.height;

                        Vector3 pivotOffset = new Vector3(worldPosition.x, worldPosition.y, 0);


                        // The marker is first placed at the player's canvas point and hidden; the
                        // branches below settle its final position and visibility.
                        marker.transform.position = m_aoCanvas.TransformPoint(pivotOffset);
                        marker.gameObject.SetActive(false);

                        // Distance is measured from the canvas centre, not from the player, so the
                        // marker grows more opaque the farther the player is from the centre.
                        CheckDistanceToPlayer(marker, Vector3.zero, pivotOffset);

                        if (!IsEntityOnScreen(pivotOffset))
                        {
                            marker.gameObject.SetActive(true);

                            Vector3 borderPos = pivotOffset;

                            // Axes are tested separately, so a player past a corner gets both
                            // coordinates clamped, and the vertical rotation, applied last, is the
                            // one that remains.
                            if (worldPosition.x >= m_aoCanvas.rect.width / 2)
                            {
                                borderPos.x = m_aoCanvas.rect.width / 2 - m_fMarginBorder;
                                marker.RotateMarker(Constants.UIrightRotation);
                            }

                            if (worldPosition.x <= -m_aoCanvas.rect.width / 2)
                            {
                                borderPos.x = -m_aoCanvas.rect.width / 2 + m_fMarginBorder;
                                marker.RotateMarker(Constants.UIleftRotation);
                            }

                            if (worldPosition.y >= m_aoCanvas.rect.height / 2)
                            {
                                borderPos.y = m_aoCanvas.rect.height / 2 - m_fMarginBorder;
                                marker.RotateMarker(Constants.UIupRotation);
                            }

                            if (worldPosition.y <= -m_aoCanvas.rect.height / 2)
                            {
                                borderPos.y = -m_aoCanvas.rect.height / 2 + m_fMarginBorder;
                                marker.RotateMarker(Constants.UIdownRotation);
                            }

                            marker.transform.position = m_aoCanvas.TransformPoint(borderPos);

                        }
                        else
                        {
                            // Players inside the canvas get no marker; the position is still
                            // updated while it is hidden.
                            marker.transform.position = m_aoCanvas.TransformPoint(pivotOffset);
                            marker.gameObject.SetActive(false);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Example with the defaults: distance 1300 gives (1300 − 950) / (1650 − 950) = 0.5, 800
        /// gives 0 and 2000 gives 1; converting to Vector2 drops z.
        /// </summary>
        private void CheckDistanceToPlayer(PlayerMarkerIndicator marker, Vector3 playerPosition, Vector3 markerPosition)
        {
            float distance = Vector2.Distance(playerPosition, markerPosition);
            float alpha = 0;
            if (distance <= m_fMaxDistanceToFadeTo1 && distance > m_fMaxDistanceToFadeTo0)
            {
                alpha = (distance - m_fMaxDistanceToFadeTo0) / (m_fMaxDistanceToFadeTo1 - m_fMaxDistanceToFadeTo0);
            }
            else if (distance > m_fMaxDistanceToFadeTo1)
            {
                alpha = 1;
            }
            else if (distance < m_fMaxDistanceToFadeTo0)
            {
                alpha = 0;
            }

            marker.SetMarkerAlpha(alpha);
        }

        /// <summary>
        /// Strict interior test, so a point exactly on an edge counts as off screen, matching the
        /// &gt;= and &lt;= edge checks in update.
        /// </summary>
        private bool IsEntityOnScreen(Vector3 position)
        {
            if (position.x >= m_aoCanvas.rect.width / 2)
            {
                return false;
            }

            if (position.x <= -m_aoCanvas.rect.width / 2)
            {
                return false;
            }

            if (position.y >= m_aoCanvas.rect.height / 2)
            {
                return false;
            }

            if (position.y <= -m_aoCanvas.rect.height / 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hides all indicators in InGameUI's list, not just the mapped ones; the map is not
        /// cleared, so a later activate overwrites entries by key.
        /// </summary>
        public override void deactivate()
        {
            SceneSingleton<InGameUI>.Instance.GetPlayerMarkerIndicators().ForEach(marker =>
            {
                marker.gameObject.SetActive(false);
            });
        }
    }
}
