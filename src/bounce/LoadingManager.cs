using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace bounce
{
    /// <summary>
    /// Loads a scene: fades out the sounds and the music as asked, shows the loading screen if
    /// asked, and loads the scene once the fade time has passed.
    /// </summary>
    public class LoadingManager : StateMachineSingleton<LoadingManager>
    {
        public float m_fFadeOutTime = 0.5f;
        public GameObject m_oLoadingScreen;

        public void LoadScene(string _sScene, bool _bFadeOutSounds = true, bool _bFadeOutMusic = true, bool _bLoadingScreen = true)
        {
            StartCoroutine(loadScene(_sScene, _bFadeOutSounds, _bFadeOutMusic, _bLoadingScreen));
        }

        IEnumerator loadScene(string _sScene, bool _bFadeOutSounds, bool _bFadeOutMusic, bool _bLoadingScreen)
        {
            if (_bFadeOutSounds) SceneSingleton<AudioManager>.Instance.fadeOutAllSounds(m_fFadeOutTime);
            if (_bFadeOutMusic) SceneSingleton<AudioManager>.Instance.fadeOutAllMusic(m_fFadeOutTime);
            if (_bLoadingScreen) m_oLoadingScreen?.SetActive(true);
            yield return new WaitForSecondsRealtime(m_fFadeOutTime);
            SceneManager.LoadScene(_sScene);
            if (_bLoadingScreen) m_oLoadingScreen?.SetActive(false);
        }
    }
}
