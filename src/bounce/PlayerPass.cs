/*
 * Performs a timed pass. On activation it picks the target (a one-shot forced target, else the
 * default pass target) and turns the direction toward it into a facing angle using
 * m_fMaxPassAngle. It also tells the player to avoid taking the ball back. Each update decelerates
 * the player and turns the facing from the initial to the wanted direction over m_fPassTime. At
 * that time the ball is released, and the player returns to moving once the state timer reaches
 * m_fDuration.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerPass : PlayerBehavior
    {
        //NOTE: This is the time of the whole Pass State animation.
        [SerializeField] private float m_fDuration;
        /// <summary>
        /// State time at which the ball leaves. The turn toward the target also completes at this
        /// moment.
        /// </summary>
        [SerializeField] private float m_fPassTime;
        [SerializeField] private float m_fMaxPassAngle = 90.0f;

        private bool m_bPassed;
        private PlayerEntity m_oTarget;
        public PlayerEntity Target { get { return m_oTarget; } }
        /// <summary>
        /// Consumed by the next activate, so it applies to one pass only.
        /// </summary>
        public PlayerEntity ForcedTarget { private get; set; }
        public float PassTime { get { return m_fPassTime; } }
        /// <summary>
        /// Checks the same two sources, in the same order, that activate uses to pick the target.
        /// </summary>
        public bool IsTargetAvailable { get { return ForcedTarget != null || GameUtils.getPassTarget(m_oPlayer) != null; } }

        private Vector2 m_v2InitialForward;
        private Vector2 m_v2WantedForward;

        public override void activate()
        {
            base.activate();

            m_bPassed = false;
            m_oPlayer.m_oUpdateAnimationVariables.setPlayerWithBall(false);
            // The forced target wins when set. consumeForcedTarget clears it in both cases.
            m_oTarget = consumeForcedTarget() ?? GameUtils.getPassTarget(m_oPlayer);
            m_v2InitialForward = m_oPlayer.getForward().toVector2xz();

            Vector2 v2WantedForward = (GameUtils.posXZ(m_oTarget) - GameUtils.posXZ(m_oPlayer)).normalized;

            Debug.DrawLine(this.m_oPlayer.transform.position + Vector3.up, this.m_oPlayer.transform.position + Vector3.up + m_v2InitialForward.toVector3xz() * 5, Color.black, 2.0f);
            Debug.DrawLine(this.m_oPlayer.transform.position + Vector3.up, this.m_oPlayer.transform.position + Vector3.up + v2WantedForward.toVector3xz() * 5, Color.white, 2.0f);

            float angle = m_oPlayer.updatePassAngle(v2WantedForward, m_fMaxPassAngle);
            // The wanted facing is the initial forward rotated by the angle updatePassAngle
            // returns, not the raw direction to the target.
            m_v2WantedForward = Utils.rotateClockwise(m_v2InitialForward, angle);

            m_oPlayer.avoidGettingBall();
        }

        public override void update()
        {
            base.update();

            // VELOCITY
            m_oPlayer.updateVelocityStepDecelerating(0, m_oPlayer.m_oStats.Deceleration);
            m_oPlayer.updatePositionStep(false, false);

            // DIRECTION
            if (!m_bPassed)
            {                             
                // Example: with m_fPassTime 0.3 and a timer of 0.15, the facing is halfway between
                // initial and wanted. From 0.3 on it holds at the wanted direction.
                float lerpTime = Mathf.Clamp01(m_oState.m_fTimer / m_fPassTime);
                m_oPlayer.setWantedForward(
                    Vector2.Lerp(m_v2InitialForward, m_v2WantedForward, lerpTime).toVector3xz(), true);
                
                if (m_oState.m_fTimer >= m_fPassTime)
                {
                    // Set before passing so GameUtils.pass runs only once per activation.
                    m_bPassed = true;
                    GameUtils.pass(m_oPlayer, m_oTarget);
                }
            }

            // The exit depends only on the timer, not on whether the ball has been passed.
            if (m_oState.m_fTimer >= m_fDuration)
            {
                m_oPlayer.toMove(true);
            }
        }

        private PlayerEntity consumeForcedTarget()
        {
            var oTarget = ForcedTarget;
            ForcedTarget = null;
            return oTarget;
        }
    }
}
