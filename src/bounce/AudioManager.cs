using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace bounce
{
    /// <summary>
    /// Plays sounds, songs and the narrator's lines, each on an AudioSource of its own under this
    /// object and routed to the mixer group of its kind. A source played once is destroyed when
    /// its clip ends; a looping one lives until stopped. Each frame the save's volumes go to the
    /// mixer.
    /// </summary>
    public class AudioManager : SceneSingleton<AudioManager>
    {
        // Exposed parameters of the mixer, in decibels.
        private const string MUSIC_VOLUME       = "MusicVolume";
        private const string SOUND_VOLUME       = "SoundVolume";
        private const string COMMENTATOR_VOLUME = "CommentatorVolume";

        [SerializeField] private AudioMixer         m_oMixer;
        [SerializeField] private AudioMixerGroup    m_oMusicGroup;
        [SerializeField] private AudioMixerGroup    m_oSoundGroup;
        [SerializeField] private AudioMixerGroup    m_oNarratorGroup;
        [SerializeField] private List<SoundUnit>    m_aoSoundUnits = new List<SoundUnit>();

        private readonly Dictionary<string, SoundUnit>  m_dSoundUnits = new Dictionary<string, SoundUnit>();
        private readonly List<AudioSource>              m_aoSounds = new List<AudioSource>();
        private readonly List<AudioSource>              m_aoMusic = new List<AudioSource>();
        private AudioSource                             m_oCurrentSong;

        // ================================================================ //
        // SETUP
        // ================================================================ //

        /// <summary>
        /// Indexes the sound units by their asset name for playSoundUnitByName; the first of a name
        /// wins.
        /// </summary>
        public void initialize()
        {
            m_dSoundUnits.Clear();
            foreach (SoundUnit oUnit in m_aoSoundUnits)
            {
                if (oUnit != null) m_dSoundUnits.TryAdd(oUnit.name, oUnit);
            }
        }

        private void Update()
        {
            applyVolumes();
        }

        /// <summary>
        /// The save's volumes (0..1) as decibels on the mixer; a commentator switched off is silent.
        /// </summary>
        private void applyVolumes()
        {
            SaveData oSave = getSaveData();
            if (m_oMixer == null || oSave == null) return;

            m_oMixer.SetFloat(MUSIC_VOLUME, toDecibels(oSave.m_fVolumeMusic));
            m_oMixer.SetFloat(SOUND_VOLUME, toDecibels(oSave.m_fVolumeSound));
            m_oMixer.SetFloat(COMMENTATOR_VOLUME, toDecibels(oSave.m_bCommentatorOnOff ? oSave.m_fVolumeCommentator : 0f));
        }

        /// <summary>
        /// 20·log10(v): 1 gives 0 dB, 0.5 about -6 dB; silence is the mixer's floor of -80 dB.
        /// </summary>
        private static float toDecibels(float _fVolume)
        {
            return _fVolume > 0.0001f ? Mathf.Log10(_fVolume) * 20f : -80f;
        }

        private static SaveData getSaveData()
        {
            SaveManager oSaveManager = SceneSingleton<SaveManager>.Instance;
            return oSaveManager != null ? oSaveManager.m_oSaveData : null;
        }

        // ================================================================ //
        // PLAY
        // ================================================================ //

        /// <summary>
        /// Null, with a warning, when no unit has that name (initialize builds the index).
        /// </summary>
        public AudioSource playSoundUnitByName(string _sName, float _fVolume = 1f, bool _bLoops = false)
        {
            if (!m_dSoundUnits.TryGetValue(_sName, out SoundUnit oUnit))
            {
                DebugManager.logWarning("No sound unit named " + _sName);
                return null;
            }
            return playSoundUnit(oUnit, _fVolume, _bLoops);
        }

        /// <summary>
        /// _fVolume scales the unit's own volume. Null when the unit is missing or has no clip.
        /// </summary>
        public AudioSource playSoundUnit(SoundUnit _oUnit, float _fVolume = 1f, bool _bLoops = false)
        {
            if (_oUnit == null || _oUnit.m_aoClips.Count == 0) return null;

            AudioClip oClip = _oUnit.m_aoClips.getRandomElement();
            AudioMixerGroup oGroup = _oUnit.m_oGroup != null ? _oUnit.m_oGroup : m_oSoundGroup;
            return play(oClip, _oUnit.m_fVolume * _fVolume, _bLoops, RandomUtils.range(_oUnit.m_vPitchRange), oGroup, m_aoSounds);
        }

        /// <summary>
        /// _bSound tells a sound from music: which of the two is faded or stopped with it, and
        /// which group it goes to when _oGroup is null.
        /// </summary>
        public AudioSource playAudioClip(AudioClip _oClip, float _fVolume, bool _bLoops, float _fPitch, AudioMixerGroup _oGroup, bool _bSound)
        {
            if (_oGroup == null) _oGroup = _bSound ? m_oSoundGroup : m_oMusicGroup;
            return play(_oClip, _fVolume, _bLoops, _fPitch, _oGroup, _bSound ? m_aoSounds : m_aoMusic);
        }

        /// <summary>
        /// A line on the narrator's group; none, and null, when the save has the commentator off.
        /// </summary>
        public AudioSource playAudioClipNarrator(AudioClip _oClip)
        {
            SaveData oSave = getSaveData();
            if (oSave != null && !oSave.m_bCommentatorOnOff) return null;

            return play(_oClip, 1f, false, 1f, m_oNarratorGroup, m_aoSounds);
        }

        /// <summary>
        /// The new song replaces the current one, which stops at once.
        /// </summary>
        public AudioSource playSong(AudioClip _oClip, float _fVolume = 1f, bool _bLoops = true)
        {
            stop(ref m_oCurrentSong);
            m_oCurrentSong = play(_oClip, _fVolume, _bLoops, 1f, m_oMusicGroup, m_aoMusic);
            return m_oCurrentSong;
        }

        private AudioSource play(AudioClip _oClip, float _fVolume, bool _bLoops, float _fPitch, AudioMixerGroup _oGroup, List<AudioSource> _aoList)
        {
            if (_oClip == null) return null;

            GameObject oObject = new GameObject(_oClip.name);
            oObject.transform.SetParent(transform, false);

            AudioSource oSource = oObject.AddComponent<AudioSource>();
            oSource.clip = _oClip;
            oSource.volume = _fVolume;
            oSource.pitch = _fPitch;
            oSource.loop = _bLoops;
            oSource.outputAudioMixerGroup = _oGroup;
            oSource.Play();

            // A lower pitch plays the clip for longer.
            if (!_bLoops) Utils.destroy(oObject, _oClip.length / Mathf.Max(_fPitch, 0.01f));

            _aoList.RemoveAll(o => o == null);
            _aoList.Add(oSource);
            return oSource;
        }

        // ================================================================ //
        // STOP AND FADE
        // ================================================================ //

        /// <summary>
        /// Stops the source and destroys its object; the caller's reference is left null.
        /// </summary>
        public void stop(ref AudioSource _oSource)
        {
            if (_oSource != null)
            {
                _oSource.Stop();
                m_aoSounds.Remove(_oSource);
                m_aoMusic.Remove(_oSource);
                Utils.destroy(_oSource.gameObject);
            }
            _oSource = null;
        }

        public void stopAllSounds()
        {
            stopAll(m_aoSounds);
        }

        public void stopAllMusic()
        {
            stopAll(m_aoMusic);
            m_oCurrentSong = null;
        }

        private void stopAll(List<AudioSource> _aoList)
        {
            foreach (AudioSource oPlaying in _aoList.ToArray())
            {
                AudioSource oSource = oPlaying;
                stop(ref oSource);
            }
        }

        public void fadeOutAll(float _fDuration)
        {
            fadeOutAllSounds(_fDuration);
            fadeOutAllMusic(_fDuration);
        }

        public void fadeOutAllSounds(float _fDuration)
        {
            foreach (AudioSource oSource in m_aoSounds.ToArray()) fadeOut(oSource, _fDuration);
        }

        public void fadeOutAllMusic(float _fDuration)
        {
            foreach (AudioSource oSource in m_aoMusic.ToArray()) fadeOut(oSource, _fDuration);
            m_oCurrentSong = null;
        }

        public void fadeOutAndStopCurrentSong(float _fDuration)
        {
            fadeOut(m_oCurrentSong, _fDuration);
            m_oCurrentSong = null;
        }

        private void fadeOut(AudioSource _oSource, float _fDuration)
        {
            if (_oSource != null) StartCoroutine(fadeOutAndStop(_oSource, _fDuration));
        }

        /// <summary>
        /// Lowers the volume to 0 over _fDuration real seconds, so it also fades while the game is
        /// frozen, then stops the source.
        /// </summary>
        private IEnumerator fadeOutAndStop(AudioSource _oSource, float _fDuration)
        {
            float fStartVolume = _oSource.volume;
            for (float fTime = 0f; fTime < _fDuration && _oSource != null; fTime += Time.unscaledDeltaTime)
            {
                _oSource.volume = Mathf.Lerp(fStartVolume, 0f, fTime / _fDuration);
                yield return null;
            }
            stop(ref _oSource);
        }
    }
}
