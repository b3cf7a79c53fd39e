/*
 * Animates the jump ball: the player rises and lands in place along a curve scaled to the ball's
 * predicted height at contact, capped at m_fMaxHeight. If setJumpWon(true) is called, the pass
 * events, steal effects, hit VFX and vibration fire once, when the timer reaches the contact time.
 * The mechanic ends at whichever comes first, the land time or the duration, and then moves the
 * player back to moving. It also reports itself as uninterruptable.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerJumpBall : PlayerMechanic
    {
        [SerializeField]
        private float m_fMaxHeight = 2f;
        [SerializeField]
        private float m_fContactTime = 0.5f;
        [SerializeField]
        private float m_fLandTime = 1.4f;
        [SerializeField]
        private float m_fDuration = 1.5f;

        [SerializeField]
        private AnimationCurve m_oCurve;

        private Vector3 m_vInitialPosition;

        private bool m_bJumpWon;
        private bool m_bPassDone;

        private float m_fHeight;

        public override void activate()
        {
            base.activate();

            m_vInitialPosition = m_oPlayer.transform.position;
            m_bJumpWon = false;
            m_bPassDone = false;

            // The animation index depends on team side: 0 when m_bLeftOrRightSide is true, 1
            // otherwise.
            int iIndex = m_oPlayer.m_oMyTeam.m_bLeftOrRightSide ? 0 : 1;

            Utils.play(m_oPlayer.m_oAnimator, m_aoAnims[iIndex].m_sAnimation, false, 0);

            // Example: a predicted ball height of 2.6 at 0.5 s is capped to the default 2.
            m_fHeight = Mathf.Min(m_fMaxHeight, m_oBall.getBallPosAtTime(m_fContactTime, 100, 0, false).y);
        }

        public override void update()
        {
            base.update();

            float fNormalizedTime = Mathf.Clamp01(m_oState.m_fTimer / m_fLandTime);
            float fDurationNormalizedTime = Mathf.Clamp01(m_oState.m_fTimer / m_fDuration);

            // X and Z stay locked at the starting spot; only the height follows the curve.
            Vector3 v3Position = m_vInitialPosition;
            v3Position.y = m_oCurve.Evaluate(fNormalizedTime) * m_fHeight;

            m_oPlayer.transform.position = v3Position;

            if (m_bJumpWon)
            {
                if (!m_bPassDone)
                {
                    if (m_oState.m_fTimer >= m_fContactTime)
                    {
                        m_oPlayer.playPassEvents();
                        FENVERIXUtils.playEvents(m_oPlayer.m_oStealEvent);
                        SceneSingleton<VFXManager>.Instance.playHit();
                        m_bPassDone = true;

                        SceneSingleton<RewiredManager>.Instance.vibrate(m_oPlayer.m_iPlayerId, eVibrate.SOFT);
                    }
                }
            }

            // With the defaults, the land time of 1.4 s ends the jump before the 1.5 s duration.
            if (fDurationNormalizedTime >= 1 || fNormalizedTime >= 1)
            {
                behaviorFinished();
                m_oPlayer.toMove(true);
            }
        }

        /// <summary>
        /// For human players, the progress stat is incremented on every call, whatever value is
        /// passed.
        /// </summary>
        public void setJumpWon(bool _bValue)
        {
            m_bJumpWon = _bValue;

            if (m_oPlayer.isHuman())
            {
                SceneSingleton<ProgressManager>.Instance.addStat(ProgressStatEnum.JUMP_BALLS_WON, 1);
            }
        }

        protected override bool isUninterruptable()
        {
            return true;
        }
    }
}
