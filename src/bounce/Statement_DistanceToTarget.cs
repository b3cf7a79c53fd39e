/*
 * Rule statement that measures an XZ distance between two field elements and passes it to
 * DistanceCurves, which decides the result for the m_iDistance band. Ball, Me and the hoops
 * resolve to fixed positions. Player-set elements such as Teammate or Rival are resolved as
 * distances from a known position. When neither end is a fixed position, the distance becomes the
 * smallest gap between a teammate and its nearest rival. If no distance can be found, the
 * statement is False.
 */
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Distance To (Curves)", order = 1)]
    public class Statement_DistanceToTarget : AIRuleStatement {
        public eFieldElement m_iSource = eFieldElement.Me;
        public eFieldElement m_iTarget;
        public DistanceCurves.eDistance m_iDistance;
        public DistanceCurves m_oDistanceCurves;

        public override Truth onEvaluate(AIRulesAgent _agent) {
            float distance = 0;

            // Equal source and target skip all lookups and keep the distance at 0, so the curve is
            // evaluated at zero.
            if (m_iSource != m_iTarget) {
                var sourcePosition = getSimplePosition(_agent, m_iSource);
                var targetPosition = getSimplePosition(_agent, m_iTarget);

                if (sourcePosition.HasValue && targetPosition.HasValue) {
                    distance = Utils.distanceXZ(sourcePosition.Value, targetPosition.Value);
                }
                else {
                    var calculatedDistance = getComplexDistance(_agent, sourcePosition, targetPosition);
                    if (calculatedDistance.HasValue) {
                        distance = calculatedDistance.Value;
                    }
                    else {
                        return Truth.False;
                    }
                }
            }

            return new Truth(m_oDistanceCurves.evaluate(distance, m_iDistance));
        }

        /// <summary>
        /// Returns a position only for elements that map to one point; null tells the caller that
        /// the element needs a per-player search.
        /// </summary>
        private Vector3? getSimplePosition(AIRulesAgent _agent, eFieldElement _target) {
            switch (_target) {
                case eFieldElement.Ball:
                case eFieldElement.Me:
                case eFieldElement.MyHoop:
                case eFieldElement.RivalHoop:
                case eFieldElement.AttackingHoop:
                return AIRules.Utils.getPosition(_agent.m_oPlayer, _target);
            case eFieldElement.Teammate:
            case eFieldElement.TeammateExcludingMe:
            case eFieldElement.Rival:
            case eFieldElement.TargetRival:
            default:
                // next images need extra processing
                return null;
            }
        }

        /// <summary>
        /// Called only when at least one end is null. Example: source Me and target Rival give a
        /// position for Me, so the result is AIRules.Utils.getDistance for Rival measured from the
        /// agent's position.
        /// </summary>
        private float? getComplexDistance(AIRulesAgent _agent, Vector3? sourcePosition, Vector3? targetPosition) {
            if (sourcePosition.HasValue) {
                return AIRules.Utils.getDistance(_agent.m_oPlayer, m_iTarget, sourcePosition.Value);
            }
            else if (targetPosition.HasValue) {
                return AIRules.Utils.getDistance(_agent.m_oPlayer, m_iSource, targetPosition.Value);
            }

            // next images need extra processing
            var teammateExcluded = m_iSource == eFieldElement.TeammateExcludingMe ||
                                   m_iTarget == eFieldElement.TeammateExcludingMe;

            // minDist stays null until a teammate with a nearest rival has been measured, and a
            // null return makes onEvaluate report False. The loop stops at the first teammate that
            // has no nearest rival.
            float? minDist = null;
            foreach (var oTeammate in _agent.m_oPlayer.m_oMyTeam.m_aoPlayers) {
                if (!teammateExcluded || _agent.m_oPlayer != oTeammate) {
                    PlayerEntity nearestRival = oTeammate.getNearestRival();
                    if (nearestRival == null) {
                        break;
                    }

                    minDist = Mathf.Min(minDist ?? float.MaxValue, oTeammate.distance(nearestRival));
                }
            }

            return minDist;
        }
    }
}
