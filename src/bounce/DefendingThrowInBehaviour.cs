/*
 * Spreads a defending player around their formation spot during a throw-in. On activation it picks
 * one random offset inside a circle of radius m_fMaxDistance and installs a target modifier that
 * adds this offset to every formation target; on deactivation it removes the modifier.
 */
using UnityEngine;

namespace bounce
{
    public class DefendingThrowInBehaviour : PlayerBehavior
    {
        private class TargetModifier : PlayerFollowFormation.ITargetModifier
        {
            private DefendingThrowInBehaviour m_oDefendingThrowInBehaviour;
            private Vector2 m_v2Offset;

            public void setup(DefendingThrowInBehaviour _oDefendingThrowInBehaviour)
            {
                m_oDefendingThrowInBehaviour = _oDefendingThrowInBehaviour;
                // The offset is rolled once per activation, so the player holds one displaced spot
                // instead of jittering every frame.
                m_v2Offset = RandomUtils.insideUnitCircleUniformly() * m_oDefendingThrowInBehaviour.m_fMaxDistance;
            }

            public bool modifyTarget(ref Vector2 _v2TargetPosition)
            {
                // The shifted target goes through the player's position limiter. The method
                // returns false, so the follow behaviour keeps its normal enter and exit radii.
                _v2TargetPosition = m_oDefendingThrowInBehaviour.m_oPlayer.getLimitedTargetPosition(_v2TargetPosition + m_v2Offset, false);
                return false;
            }
        }

        /// <summary>
        /// A single instance is reused; each activation calls setup again and re-rolls the offset.
        /// </summary>
        private readonly TargetModifier m_oTargetModifier = new TargetModifier();

        public float m_fMaxDistance;

        public override void activate()
        {
            base.activate();
            m_oTargetModifier.setup(this);
            m_oPlayer.setFormationTargetModifier(m_oTargetModifier);
        }

        public override void deactivate()
        {
            base.deactivate();
            m_oPlayer.setFormationTargetModifier(null);
        }

        public bool isThrowInSequenceRunning()
        {
            return StateMachineSingleton<GameplayManager>.Instance.isThrowInSequenceRunning();
        }
    }
}
