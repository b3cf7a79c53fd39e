/*
 * Scene singleton that crossfades music between two AudioSources, playing a theme for each
 * eMusicThemesType. Each type maps to a ThemeRegister that cycles through a shuffled list of clips
 * and remembers when and where its clip was last cut off. MixSourceTargetTheme lazily initializes
 * the registers, drops requests that its flags block, and restarts the MixSources coroutine.
 * MixSources fades out the playing source, swaps the two sources, and starts the new clip where it
 * would be had it kept playing, or on the next clip if that point is past its end. It then fades
 * the new source in. TransitionBetweenThemes behaviors issue these requests on activate and
 * deactivate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    public class ThemesTransitionMixer : SceneSingleton<ThemesTransitionMixer>
    {
        #region Internal Class
        [Serializable]
        private class ThemeRegister : IInitializable
        {
            /// <summary>
            /// Filled with 0..Count-1 in Initialize and shuffled to seed the queue.
            /// </summary>
            private List<int> m_oIndexList = new();
            
            private AudioClip m_oTheme;

            public AudioClip Theme
            {
                get => m_oTheme;
                set => m_oTheme = value;
            }

            /// <summary>
            /// Realtime clock reading when this theme was last cut off. 0 means no cut is recorded,
            /// so MixSources does not reposition the clip.
            /// </summary>
            private float m_oCutTime;

            public float CutTime
            {
                get => m_oCutTime;
                set => m_oCutTime = value;
            }

            /// <summary>
            /// The clip position (AudioSource.time) at the moment of the cut.
            /// </summary>
            private float m_oCutClipTime;

            public float CutClipTime
            {
                get => m_oCutClipTime;
                set => m_oCutClipTime = value;
            }

            [SerializeField]
            private List<AudioClip> m_aoThemes;

            /// <summary>
            /// Each dequeued index is enqueued again, so once filled the queue never shrinks.
            /// </summary>
            private Queue<int> m_oQueue;


            #region INITIALIZABLE IMPLEMENTATION
            /// <summary>
            /// With three clips the indices [0,1,2] might shuffle to [2,0,1]. setNextTheme then
            /// picks clip 2 and leaves [0,1,2] queued. With no clips the queue stays empty, Theme
            /// stays null and an error is logged.
            /// </summary>
            public void Initialize()
            {
                for (int index = 0; index < m_aoThemes.Count; index++)
                {
                    m_oIndexList.Add(index);
                }

                m_oIndexList.shuffle();
                m_oQueue = new Queue<int>(m_oIndexList);
                m_oTheme = setNextTheme();

                if (m_oTheme == null)
                {
                    Debug.LogError("NULL THEME");
                }
            }
            #endregion

            /// <summary>
            /// Needs Initialize first, because m_oQueue is only created there. Returns the front
            /// clip, moves its index to the back and makes that clip the current Theme. On an empty
            /// queue it returns null and leaves Theme unchanged.
            /// </summary>
            public AudioClip setNextTheme()
            {
                AudioClip oReturn = null;

                if( !m_oQueue.TryDequeue(out int iIndex))
                        return oReturn;

                oReturn = m_aoThemes[iIndex];
                m_oQueue.Enqueue(iIndex);

                m_oTheme = oReturn;

                return oReturn;
            }
        }
        #endregion

        /// <summary>
        /// Lookups take the first pair whose type matches.
        /// </summary>
        [SerializeField]
        private List<Pair<eMusicThemesType, ThemeRegister>> m_oThemes = new();

        /// <summary>
        /// Index 0 is the source currently heard and index 1 the idle one. MixSources reverses the
        /// array at each transition so the two alternate.
        /// </summary>
        [SerializeField]
        private AudioSource[] m_oTargetAudioSource;

        /// <summary>
        /// Scales every volume the fades set, including the fade-in ceiling of 1.
        /// </summary>
        [SerializeField]
        private float m_fVolumenMultiplier;

        /// <summary>
        /// When false, MixSources exits before touching either source or m_oLastTheme.
        /// </summary>
        [SerializeField]
        private bool m_oThemesRuning;
        
        /// <summary>
        /// One-shot flag set by ComingFromInit. The next mix request clears it, and that request is
        /// dropped unless it asks for the practice mode theme.
        /// </summary>
        private bool m_bComingFromInit;

        /// <summary>
        /// While true, requests for MainTheme are ignored.
        /// </summary>
        [SerializeField]
        private bool m_bCanGoToMenuTheme;

        private bool m_bInitialized;

        private readonly bool m_bMarketingBuild;

        /// <summary>
        /// Register last handed to MixSources. It is used to ignore repeat requests and to stamp
        /// where the outgoing theme stopped.
        /// </summary>
        private ThemeRegister m_oLastTheme;

        /// <summary>
        /// Never reset to null, so after the first mix every later request stamps m_oLastTheme's
        /// cut before stopping it.
        /// </summary>
        private Coroutine m_oMixCoroutine;
        

        /// <summary>
        /// Runs on the first mix request and initializes every register.
        /// </summary>
        private void Initialize()
        {
            m_bInitialized = true;

            foreach (Pair<eMusicThemesType, ThemeRegister> item in m_oThemes)
            {
                item.Second.Initialize();
            }
        }

        /// <summary>
        /// Clears the stored cut so the theme's next play is not repositioned, and advances its
        /// playlist.
        /// </summary>
        public void resetThemesValues(eMusicThemesType _eThemesType)
        {
            ThemeRegister oTheme = m_oThemes
                .FirstOrDefault(x => x.First == _eThemesType).Second;

            oTheme.CutTime = 0;
            oTheme.CutClipTime = 0;
            oTheme.setNextTheme();
        }

        public void ComingFromInit(bool bInit)
        {
            m_bComingFromInit = bInit;
        }

        /// <summary>
        /// Gates are checked in this order: marketing build, menu-theme block, the one-shot init
        /// flag, then party-mode substitution and the repeat check. _fLerpDivider sets the length
        /// of each fade.
        /// </summary>
        public void MixSourceTargetTheme(eMusicThemesType eThemeType = eMusicThemesType.MainTheme, float _fLerpDivider = 2f)
        {
            if (!m_bInitialized)
            {
                Initialize();
            }

            if (m_bMarketingBuild)
                return; 

            if (eThemeType == eMusicThemesType.MainTheme && m_bCanGoToMenuTheme)
                return; 

            if (m_bComingFromInit)
            {
                m_bComingFromInit = false;

                if (eThemeType != eMusicThemesType.PracticeModeTheme) 
                    return;
            }
            
            // In party mode the match theme is swapped for the party mode theme before lookup.
            if (eThemeType == eMusicThemesType.MatchTheme && SceneSingleton<GameCommon>.Instance.isPartyMode()) 
                eThemeType = eMusicThemesType.PartyModeTheme;

            ThemeRegister oTheme = m_oThemes
                .FirstOrDefault(x => x.First == eThemeType).Second;

            // A request for the theme already playing, or already fading in, does nothing.
            if (oTheme == m_oLastTheme)
            {
                DebugManager.log("Theme already exists", eLogFlags.TALREFEN);
                return;
            }

            // After MixSources' swap, index 0 is the source playing m_oLastTheme. Its position
            // becomes the cut point, or 0 when it has no clip.
            if (m_oMixCoroutine != null)
            {
                if (m_oLastTheme != null)
                {
                    m_oLastTheme.CutTime = Time.realtimeSinceStartup;
                
                    if (m_oTargetAudioSource[0].clip == null)
                    {
                        m_oLastTheme.CutClipTime = 0f;
                    }
                    else
                    {
                        m_oLastTheme.CutClipTime = m_oTargetAudioSource[0].time;
                    }
                }
                
                StopCoroutine(m_oMixCoroutine);
            }

            m_oMixCoroutine = StartCoroutine(MixSources(oTheme, _fLerpDivider));
        }

        /// <summary>
        /// Forgetting the last theme lets the next request for the same type pass the repeat check.
        /// This only advances that type's playlist and starts no playback.
        /// </summary>
        public void jumpToNext(eMusicThemesType _eThemeType = eMusicThemesType.MainTheme)
        {
            m_oLastTheme = null;

            ThemeRegister oTheme = m_oThemes
                .FirstOrDefault(x => x.First == _eThemeType).Second;
            
            oTheme.setNextTheme();
        }
        
        /// <summary>
        /// fPercentage grows by deltaTime/_fLerpDivider each frame. With a divider of 2, each fade
        /// takes about 2 seconds of frame time.
        /// </summary>
        private IEnumerator MixSources(ThemeRegister oTheme = null, float _fLerpDivider = 2f)
        {
            if(!m_oThemesRuning)
                yield break;
            
            AudioClip oClipToPlay = null;

            if (oTheme != null)
            {
                oClipToPlay = oTheme.Theme;
            }
            
            float fPercentage = 0;

            // Both sources are captured before the array is reversed, so later requests see the
            // incoming source at index 0.
            AudioSource oActualSource = m_oTargetAudioSource[0];
            AudioSource oTargetSource = m_oTargetAudioSource[1];

            float fVolume = oActualSource.volume;
            
            m_oTargetAudioSource = m_oTargetAudioSource.Reverse().ToArray();

            ThemeRegister oLastTheme = m_oLastTheme;

            m_oLastTheme = oTheme;
            
            if (oActualSource || oActualSource.clip)
            {
                // Every frame refreshes the outgoing theme's cut point, so an interrupted or
                // finished fade still leaves a resume position.
                while (oActualSource.volume > 0)
                {
                    oActualSource.volume = Mathf.Lerp(fVolume, 0, fPercentage) * m_fVolumenMultiplier;
                    fPercentage += Time.deltaTime / _fLerpDivider;

                    if (oLastTheme != null)
                    {
                        oLastTheme.CutTime = Time.realtimeSinceStartup;
                        oLastTheme.CutClipTime = oActualSource.time;
                    }
                    
                    yield return null;
                }
            }

            oActualSource.Stop();

            if (oClipToPlay)
            {
                oTargetSource.clip = oClipToPlay;
                oTargetSource.Play();

                // Example: CutTime 100, CutClipTime 30, clip length 120, now 150. Elapsed 50 does
                // not exceed the remaining 90, so playback resumes at 80. At now 250, elapsed 150
                // exceeds 90, so the next clip plays from 0.
                if (oTheme.CutTime != 0)
                {
                    if (Time.realtimeSinceStartup - oTheme.CutTime > oTheme.Theme.length - oTheme.CutClipTime)
                    {
                        DebugManager.log("Ha pasado mas tiempo que el restante el audio, calculando su nueva posición", eLogFlags.TALREFEN);
                        
                        oTheme.setNextTheme();
                        oTargetSource.clip = oTheme.Theme;
                        oTargetSource.Play();
                        oTargetSource.time = 0;
                    }
                    else
                    {
                        DebugManager.log("No ha pasado suficiente tiempo para reiniciar el audio, continuando unos segundos por delante", eLogFlags.TALREFEN);
                        oTargetSource.time = (Time.realtimeSinceStartup - oTheme.CutTime) + oTheme.CutClipTime;
                        DebugManager.log(oTargetSource.time.ToString(), eLogFlags.TALREFEN);
                    }
                }
            }

            // The fade-in starts from the incoming source's current volume, for example 0 after
            // its own earlier fade-out.
            float fVolumeTarget = oTargetSource.volume;

            fPercentage = 0f;
            
            if (!oTargetSource)
                yield break;

            // With no register only the fade-out happens.
            if (oTheme != null)
            {
                while (oTargetSource.volume < 1 * m_fVolumenMultiplier)
                {
                    oTargetSource.volume = Mathf.Lerp(fVolumeTarget, 1f, fPercentage) * m_fVolumenMultiplier;
                    fPercentage += Time.deltaTime / _fLerpDivider;

                    yield return null;
                }
            }
        }
    }
}
