/*
 * When played, asks LoadingManager to load a scene with the chosen loading-screen and sound and
 * music fade flags; with m_bReload set, the active scene's name is used and m_sScene is ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace bounce
{
    public class TimedLoadScene : TimedEvent
    {
        public bool m_bLoadingScreen = true;
        public bool m_bFadeOutSounds = true;
        public bool m_bFadeOutMusic = true;
        public bool m_bReload;
        public string m_sScene;

        override public void play()
        {
            base.play();

            StateMachineSingleton<LoadingManager>.Instance.LoadScene(m_bReload ? SceneManager.GetActiveScene().name : m_sScene, m_bFadeOutSounds, m_bFadeOutMusic, m_bLoadingScreen);
        }
    }
}
