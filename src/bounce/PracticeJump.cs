/*
 * Waits a set time, then has the ball owner shoot, optionally with a fixed ShootBehaviour and with
 * the side flags applied, and advances the step.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeJump : PracticeBehavior
    {
        [SerializeField] private ShootBehaviour m_oShootBehaviour;
        [SerializeField] private float m_fTimeToShoot;
        [SerializeField] private bool m_oFlipShooterTeam;
        [SerializeField] private bool m_bFlipShooterSide;
        PlayerEntity m_oShooterPlayer;
        float m_fElapsedTime;

        public override void activate()
        {
            base.activate();
            m_fElapsedTime = 0;

            // The player whose team side can be flipped is always team 1's first player, who may
            // not be the ball owner who actually shoots.
            m_oShooterPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1].m_aoPlayers[0];
        }

        public override void update()
        {
            base.update();

            // Elapsed time sums deltaTime from activation; with m_fTimeToShoot at 1.5, the shot
            // happens on the first frame the sum reaches 1.5.
            m_fElapsedTime += Time.deltaTime;

            if (m_fElapsedTime < m_fTimeToShoot)
            {
                return;
            }

            if (m_oShootBehaviour != null)
            {
                m_oBall.PlayerOwner.setShootManually(m_oShootBehaviour);
            }

            if (m_oFlipShooterTeam)
            {
                m_oShooterPlayer.m_oMyTeam.m_bLeftOrRightSide = true;
            }

            m_oBall.PlayerOwner.m_oPlayerShoot.FlipCourtPosition = m_bFlipShooterSide;

            m_oBall.PlayerOwner.toShoot();

            next();
        }
    }
}
