/*
 * Scores how strongly one boost star pulls a given player, and returns zero while the star is
 * hidden. With the ball, the score depends on how close the star is to the team's wanted shoot
 * position and how well the star lines up with that position as seen from the player. Without the
 * ball, it depends on the distance from the star to where the player is heading, in cover or in
 * formation. Every branch reads curves from the shared settings at a distance normalized by that
 * branch's maximum.
 */
using UnityEngine;

namespace bounce
{
    public class Attractor_BoostTheShot : IAttractor
    {
        private readonly BoostTheShot.BoostStar m_oBoostStar;
        private readonly AttractorSettings_BoostTheShot m_oSetting;

        public Attractor_BoostTheShot(BoostTheShot.BoostStar _oBoostStar, AttractorSettings_BoostTheShot _oSettings)
        {
            m_oBoostStar = _oBoostStar;
            m_oSetting = _oSettings;
        }

        public Vector2 Position => m_oBoostStar.m_v2Position;

        public bool canAttract(PlayerEntity _oPlayer)
        {
            return m_oBoostStar.m_bVisible;
        }

        public float getAttraction(PlayerEntity _oPlayer)
        {
            float fAttraction = 0f;
            if (canAttract(_oPlayer))
                fAttraction = _oPlayer.hasTheBall() == false ? getAttractionWithoutBall(_oPlayer) : getAttractionWithBall(_oPlayer);

            return fAttraction;
        }

        private float getAttractionWithBall(PlayerEntity _oPlayer)
        {
            float fAttraction = 0f;

            var v2Hoop = _oPlayer.m_oMyTeam.WantedShootPosition;

            // Squared distances are compared with the squared maximum, so the square root is taken
            // only for stars inside the radius. Example: a maximum of 10 and a star 5 away give 25
            // < 100, and the curve is read at 0.5.
            var fDistance = Utils.sqrDistance(v2Hoop, m_oBoostStar.m_v2Position);
            if (fDistance < m_oSetting.m_fMaximumDistanceWithBall * m_oSetting.m_fMaximumDistanceWithBall)
            {
                var v2PlayerPosition = _oPlayer.m_vPosXZ;
                // The angle between player-to-star and player-to-target lies in 0..180 degrees.
                // Dividing by 180 gives 0 when the star is straight ahead and 1 when it is
                // directly behind. The two curve values are multiplied, so a zero on either curve
                // makes the attraction zero.
                fAttraction = m_oSetting.m_oDistanceToTargetWithBallAttractionCurve.Evaluate(Mathf.Sqrt(fDistance) / m_oSetting.m_fMaximumDistanceWithBall)
                    * m_oSetting.m_oStarToTargetDirectionDeltaWithBallAttractionCurve.Evaluate(Vector2.Angle(Position - v2PlayerPosition, v2Hoop - v2PlayerPosition) / 180f);
            }

            return fAttraction;
        }
        private float getAttractionWithoutBall(PlayerEntity _oPlayer)
        {
            if (_oPlayer.isInCover())
                return getAttractionInCover(_oPlayer);
            else
                return getAttractionInFormation(_oPlayer);
        }

        private float getAttractionInCover(PlayerEntity _oPlayer)
        {
            var fAttraction = 0f;
            // In cover, the player's last destination is measured, not its current position.
            var fDistance = Utils.sqrDistance(_oPlayer.GetLastDestinationPosition(), m_oBoostStar.m_v2Position);
            if (fDistance < m_oSetting.m_fMaximumDistanceInCover * m_oSetting.m_fMaximumDistanceInCover)
                fAttraction = m_oSetting.m_oDistanceToTargetInCoverAttractionCurve.Evaluate(Mathf.Sqrt(fDistance) / m_oSetting.m_fMaximumDistanceInCover);

            return fAttraction;
        }

        private float getAttractionInFormation(PlayerEntity _oPlayer)
        {
            float fAttraction = 0f;
            // A player in follow formation is measured from its formation slot, and a player going
            // to a point from its current position. In any other state there is no position and
            // the attraction stays zero.
            Vector2? oPosition = _oPlayer.isInFollowFormation() ? _oPlayer.GetFormationPosition().toVector2xz() : (_oPlayer.isGoingTo() ? (Vector2?)_oPlayer.m_vPosXZ : null);
            if (oPosition.HasValue)
            {
                var fDistance = Utils.sqrDistance(oPosition.Value, m_oBoostStar.m_v2Position);
                if (fDistance < m_oSetting.m_fMaximumDistanceInFormation * m_oSetting.m_fMaximumDistanceInFormation)
                    fAttraction = m_oSetting.m_oDistanceToTargetInFormationAttractionCurve.Evaluate(Mathf.Sqrt(fDistance) / m_oSetting.m_fMaximumDistanceInFormation);
            }

            return fAttraction;
        }
    }
}
