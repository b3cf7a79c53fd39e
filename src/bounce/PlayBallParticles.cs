/*
 * Chooses the particle effect from m_aoParticles by the ball's current intensity, then plays it
 * through the base class.
 */
using UnityEngine;

namespace bounce
{
    public class PlayBallParticles : PlayParticles
    {
        public ParticlesWithThresholds m_aoParticles;
        public float m_fVolume = 1f;

        public override void play()
        {
            var fIntensity = GameUtils.ms_oBall.getIntensity();

            // Set before base.play so that the base class plays the chosen effect.
            m_oParticles = m_aoParticles.getItem(fIntensity);
            base.play();
        }
    }

}
