/*
 * Attractor that pulls a ball carrier toward a shown extra-score zone on the carrier's attacking
 * side. canAttract requires the zone to be shown, the player to hold the ball and the zone to be
 * on the team's side. getAttraction then scales the zone bonus by closeness, but only for zones
 * the player could reach before they time out.
 */
namespace bounce
{
    public class Attractor_ExtraScoreZone : IAttractor
    {
        private ExtraScoreZones.ExtraScoreZone m_oExtraScoreZone;

        public Attractor_ExtraScoreZone(ExtraScoreZones.ExtraScoreZone _oExtraScoreZone)
        {
            m_oExtraScoreZone = _oExtraScoreZone;
        }

        public UnityEngine.Vector2 Position
        {
            get { return m_oExtraScoreZone.m_v2Position; }
        }

        private float Radius
        {
            get { return m_oExtraScoreZone.m_fCurrentSize; }
        }

        public bool canAttract(PlayerEntity _oPlayer)
        {
            return m_oExtraScoreZone.m_bShown && _oPlayer.hasTheBall() && isInAttackingField(_oPlayer);
        }

        public float getAttraction(PlayerEntity _oPlayer)
        {
            float fAttraction = 0.0f;
            if (canAttract(_oPlayer))
            {
                float fDistance = Utils.distance(Position, _oPlayer.m_vPosXZ) - Radius;
                // Distance is measured to the zone edge, and the zone counts only if the player,
                // at sprinting speed with the ball, could cover that distance in m_fTimeLeft.
                if (fDistance < _oPlayer.getMaxSpeed(_oPlayer.hasTheBall(), true) * m_oExtraScoreZone.m_fTimeLeft)
                {
                    // Max(10, 1/d) puts a floor of 10 under the factor: d = 0.05 gives 20, while d
                    // ≥ 0.1 or a negative d (player already inside) gives 10. The factor is then
                    // multiplied by the bonus.
                    fAttraction = UnityEngine.Mathf.Max(10f, 1 / fDistance) * m_oExtraScoreZone.m_iBonus;
                }
            }

            return fAttraction;
        }

        public bool isInside(UnityEngine.Vector2 _v2Position)
        {
            // The radius is shrunk by 0.1 and clamped at 0, so a point just on the edge does not
            // yet count as inside.
            float fRadius = UnityEngine.Mathf.Max(0, Radius - 0.1f);
            return Utils.sqrDistance(_v2Position, Position) < fRadius * fRadius;
        }

        private bool isInAttackingField(PlayerEntity _oPlayer)
        {
            // Mathf.Sign returns 1 for x ≥ 0, so a zone at x = 0 counts as the positive side,
            // which matches a team whose m_bLeftOrRightSide is true.
            return _oPlayer.m_oMyTeam.m_bLeftOrRightSide == UnityEngine.Mathf.Sign(Position.x) > 0.0f;
        }
    }
}
