using UnityEngine;
using bounce;

namespace AIRules
{
    /// <summary>
    /// What a rule statement measures from or to. Teammate, TeammateExcludingMe, Rival and
    /// TargetRival are player groups (TargetRival: the rival this player covers, if any).
    /// </summary>
    public enum eFieldElement
    {
        Ball,
        Me,
        MyHoop,
        RivalHoop,
        AttackingHoop,
        Teammate,
        TeammateExcludingMe,
        Rival,
        TargetRival,
    }

    /// <summary>
    /// Which team's players a statement counts.
    /// </summary>
    public enum eTeam
    {
        Teammate,
        Rival,
        Both,
    }

    public static class Utils
    {
        // ================================================================ //
        // FIELD ELEMENTS
        // ================================================================ //

        /// <summary>
        /// World position of _eElement seen from _oPlayer. MyHoop is the hoop the player's team
        /// defends, RivalHoop the one it attacks, AttackingHoop the one under attack now (by ball
        /// side, or the shooter's team during a shot). A player group gives its member nearest to
        /// _oPlayer; an empty group (no target rival) gives _oPlayer's own position.
        /// </summary>
        public static Vector3 getPosition(PlayerEntity _oPlayer, eFieldElement _eElement)
        {
            switch (_eElement)
            {
                case eFieldElement.Ball:
                    return GameUtils.ms_oBall.transform.position;
                case eFieldElement.Me:
                    return _oPlayer.transform.position;
                case eFieldElement.MyHoop:
                    return _oPlayer.m_oMyTeam.getHoopTransform().position;
                case eFieldElement.RivalHoop:
                    return _oPlayer.m_oMyTeam.getRivalTeam().getHoopTransform().position;
                case eFieldElement.AttackingHoop:
                    return SceneSingleton<CourtManager>.Instance.getHoopTransform(GameUtils.isAttackingLeftHoop()).position;
                default:
                    PlayerEntity oNearest = getNearestPlayer(_oPlayer, _eElement, _oPlayer.transform.position);
                    return oNearest != null ? oNearest.transform.position : _oPlayer.transform.position;
            }
        }

        /// <summary>
        /// Distance on the XZ plane from _vPosition to _eElement; for a player group, to its
        /// nearest member. Null when the group has nobody (no rivals, no target rival).
        /// </summary>
        public static float? getDistance(PlayerEntity _oPlayer, eFieldElement _eElement, Vector3 _vPosition)
        {
            switch (_eElement)
            {
                case eFieldElement.Teammate:
                case eFieldElement.TeammateExcludingMe:
                case eFieldElement.Rival:
                case eFieldElement.TargetRival:
                    PlayerEntity oNearest = getNearestPlayer(_oPlayer, _eElement, _vPosition);
                    return oNearest != null ? _vPosition.distanceXZ(oNearest.transform.position) : (float?)null;
                default:
                    return _vPosition.distanceXZ(getPosition(_oPlayer, _eElement));
            }
        }

        private static PlayerEntity getNearestPlayer(PlayerEntity _oPlayer, eFieldElement _eElement, Vector3 _vPosition)
        {
            if (_eElement == eFieldElement.TargetRival)
            {
                return _oPlayer.GetTargetRival();
            }

            TeamEntity oTeam = _eElement == eFieldElement.Rival ? _oPlayer.m_oMyTeam.getRivalTeam() : _oPlayer.m_oMyTeam;
            PlayerEntity oNearest = null;
            float fMinSqrDistance = float.MaxValue;
            foreach (PlayerEntity oCandidate in oTeam.m_aoPlayers)
            {
                if (_eElement == eFieldElement.TeammateExcludingMe && oCandidate == _oPlayer)
                {
                    continue;
                }

                float fSqrDistance = _vPosition.sqrDistanceXZ(oCandidate.transform.position);
                if (fSqrDistance < fMinSqrDistance)
                {
                    fMinSqrDistance = fSqrDistance;
                    oNearest = oCandidate;
                }
            }
            return oNearest;
        }

        // ================================================================ //
        // DEBUG
        // ================================================================ //

        /// <summary>
        /// Prefix shown before an action's name in a rule's name: "+" consider, "-" discard,
        /// "!" prioritize.
        /// </summary>
        public static string getActionOperationString(AIRule.Action.eOperation _eOperation)
        {
            switch (_eOperation)
            {
                case AIRule.Action.eOperation.Discard:
                    return "-";
                case AIRule.Action.eOperation.Prioritize:
                    return "!";
                default:
                    return "+";
            }
        }
    }
}
