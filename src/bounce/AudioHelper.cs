/*
 * Static shortcuts that play menu sounds through the AudioManager reached via SceneSingleton, with
 * each UI action mapped to one fixed sound name. The slider keeps the AudioSource it was last
 * given, so repeated slider calls do not stack.
 */
using UnityEngine;
using bounce;

namespace bounce
{
    public class AudioHelper
    {
        private static AudioSource m_sliderSound= null;

        public static void PlayMenuSound(string sound)
        {
            SceneSingleton<AudioManager>.Instance.playSoundUnitByName(sound, 1);
        }

        public static void PlayUIMove()
        {
            PlayMenuSound("UImoveOption");
        }

        public static void PlayUISelect()
        {
            PlayMenuSound("UIselectOption");
        }

        public static void PlayUIBack()
        {
            PlayMenuSound("UIback");
        }

        public static void PlayUIMoveWeak()
        {
            PlayMenuSound("UImoveWeak");
        }

        public static void PlayUISelectStrong()
        {
            PlayMenuSound("UIselectStrong");
        }

        public static void PlaySlider(bool _bPlayMultiple = false)
        {
            // A new slider sound starts only if none is stored, the stored one has stopped, or the
            // caller passes true. For example, two calls in one frame give a single sound unless
            // the second one passes true.
            if ((m_sliderSound==null || !m_sliderSound.isPlaying) || _bPlayMultiple)
            {
                m_sliderSound = SceneSingleton<AudioManager>.Instance.playSoundUnitByName("UImoveOption", 1, false);
            }
        }
    }
}
