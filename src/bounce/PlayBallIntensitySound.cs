/*
 * Plays one ball sound chosen by the ball's current intensity.
 */
using UnityEngine;

namespace bounce 
{
    public class PlayBallIntensitySound : BallEvent
    {
        public SoundUnit[] m_aoSoundUnits;
        public float[] m_afIntensityThresholds;

        public override void play()
        {
            base.play();

            var fIntensity = m_oBall.getIntensity();

            // Picks the first threshold, in array order, at or above the intensity. With
            // thresholds 0.3 and 0.7, an intensity of 0.5 plays sound 1, and an intensity above
            // every threshold plays nothing. The search ends there even if that slot has no sound.
            for (int i = 0; i < m_afIntensityThresholds.Length; ++i)
            {
                if (fIntensity <= m_afIntensityThresholds[i])
                {
                    if (m_aoSoundUnits.hasIndex(i))
                    {
                        if (m_aoSoundUnits[i] != null)
                        {
                            // A volume of -1 is treated as full volume, 1.
                            if (m_fVolume == -1)
                                m_aoSoundUnits[i].play(1, false);
                            else
                                m_aoSoundUnits[i].play(m_fVolume, false);
                        }
                    }
                    break;
                }
            }
        }
        public float m_fVolume = 1f;
    }

}
