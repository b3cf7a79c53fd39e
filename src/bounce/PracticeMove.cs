/*
 * Shows a target marker on the court and completes the step when the user's player reaches it.
 * During the step the player may only move. Within 1.5 units the step either finishes at once or,
 * with m_bLerp, takes away movement and slides the player onto the target before finishing.
 * movementDone plays the arrival effect and sound, then advances.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeMove : PracticeBehavior
    {
        [SerializeField] Vector2 m_v2Target;
        [SerializeField] bool m_bLerp;
        [SerializeField] bool m_bSetForward;
        [SerializeField] Vector3 m_v3Forward;
        [SerializeField] float m_bRotationSpeed;

        PracticeTarget m_oTarget;
        bool m_bDestroyAnimaion;

        public override void activate()
        {
            base.activate();
            SceneSingleton<InGameUI>.Instance.showPractice(true);
            m_bDestroyAnimaion = false;

            m_oTarget = SceneSingleton<InGameUI>.Instance.showPracticeMoveTarget(true, m_v2Target);
            m_oTarget.PlayAnimation("grow");
            m_oPlayer.setForbiddenMechanics(eMechanics.PASS | eMechanics.SHOOT | eMechanics.DUNK | eMechanics.STEAL | eMechanics.INTERCEPT | eMechanics.JUMP | eMechanics.REBOUND);
        }

        public override void update()
        {
            base.update();

            // Distance is measured on the x–z plane before this frame's slide, so the 0.05 check
            // uses the position from before the move.
            float fDistance = GameUtils.distanceXZ(m_oPlayer, m_v2Target);

            if (fDistance < 1.5f)
            {
                if (!m_bLerp)
                {
                    if (m_bSetForward)
                    {
                        m_oPlayer.setWantedForward(m_v3Forward, true);
                    }
                    movementDone();
                }
                else
                {
                    // The shrink animation starts once, on the first frame inside 1.5 units.
                    if (!m_bDestroyAnimaion)
                    {
                        m_bDestroyAnimaion = true;
                        m_oTarget.PlayAnimation("swrink");
                    }
                    m_oPlayer.setForbiddenMechanics(eMechanics.MOVE | eMechanics.PASS | eMechanics.SHOOT | eMechanics.DUNK | eMechanics.STEAL | eMechanics.INTERCEPT | eMechanics.JUMP | eMechanics.REBOUND);
                    // Each frame closes deltaTime × 4.5 of the remaining gap, about 7.5% at 60
                    // fps, so the gap shrinks geometrically until it is under 0.05. The y
                    // coordinate is set to 0.
                    Vector2 v2Position = Vector2.Lerp(UnityUtils.toVector2xz(m_oPlayer.transform.position), m_v2Target, Time.deltaTime * 4.5f);
                    m_oPlayer.setPosition(new Vector3(v2Position.x, 0, v2Position.y));
                    if (fDistance < 0.05f)
                    {
                        if (m_bSetForward)
                        {
                            m_oPlayer.setWantedForward(m_v3Forward, true);
                        }
                        movementDone();
                    }
                }
            }
        }

        void movementDone()
        {
            SceneSingleton<VFXManager>.Instance.playPracticePoint(new Vector3(m_v2Target.x,0,m_v2Target.y), 1.2f);
            SceneSingleton<AudioManager>.Instance.playSoundUnitByName("PracticeReachPoint");
            next();
        }

        public override void deactivate()
        {
            base.deactivate();
            // deactivate plays the shrink unless update already did, so it runs once per
            // activation.
            if (!m_bDestroyAnimaion)
            {
                m_bDestroyAnimaion = true;
                m_oTarget.PlayAnimation("swrink");
            }
            // Restores the mechanics forbidden in activate and update.
            m_oPlayer.allowMechanics();
        }
    }
}
