using System;
using UnityEngine;

/**
 * Centralizador de narraciones
 * 
 * Este deberíamos de ser el único que escuche las notificaciones y
 * saber evaluar y seleccionar los clips de audio o PA a reproducir.
 */

namespace bounce
{
    /// <summary>
    /// Central narrator: the only listener for commentator events; it picks a behaviour by the
    /// event's runtime type and plays the chosen clip, keeping one narrator audio source alive at a
    /// time.
    /// </summary>
    public class CommentatorManager : SceneSingleton<CommentatorManager>, IDisposable
    {
        [SerializeField] private NarratorLanguageSelector oNarratorLanguageSelector;

        /// <summary>
        /// Seconds of silence added after each clip's length before a new ordinary narration may
        /// start.
        /// </summary>
        [Range(0, 10)]
        [SerializeField] private float _addedTimeBeteweenNarrations; 
        #region private variables
        NarrationDicctionary m_oNarrationDicctionary;
        CompositeDisposable m_oDisposables = new CompositeDisposable();

        #endregion
        #region private variables
        AudioSource m_oLastAdioSource;

        float m_fLastTimeNarrationPerformed;
        float m_fLastNarrationDuration;
        #endregion
        #region public methods
        /// <summary>
        /// Starts to receive narrations.
        /// </summary>

        public void StartReceivingNarrations()
        {
            // Subscribing twice would evaluate each event twice, so call this once per disposal
            // cycle.
            SignalUtils.AddTo(SignalBus.Subscribe<ICommentatorEvent>(EvaluateByType), m_oDisposables);
        }
        /// <summary>
        /// Stops the receive narrations.
        /// </summary>
        public void StopReceivingNarrations()
        {
            // Disposes the whole composite, not only the subscription; later additions to this
            // composite may not take effect.
            m_oDisposables.Dispose();
        }

        public void RefreshAllDataForGame()
        {
            // Throws if no language has been set yet, since the dictionary is only assigned in
            // SwitchAndSetLanguage.
            m_oNarrationDicctionary.getNarrationBehaviours.ForEach((behaviour) => 
            {
                behaviour.RefreshDataForGame();
            });
        }

        public void RefreshAllDataOnPeriodEnded()
        {
            m_oNarrationDicctionary.getNarrationBehaviours.ForEach((behaviour) => 
            {
                behaviour.RefreshDataOnPeriodEnded();
            });
        }

        /// <summary>
        /// The result of TryToGetNarrationDictionary is ignored, so an unknown language leaves a
        /// null dictionary and Initialize below throws.
        /// </summary>
        public void SwitchAndSetLanguage(string sLanguage)
        {
            NarrationDicctionary oNarrationDictionary;
            oNarratorLanguageSelector.TryToGetNarrationDictionary(sLanguage,out oNarrationDictionary);

            // Same dictionary asset: skip, so its behaviours are not disposed and their delegates
            // added a second time.
            if(m_oNarrationDicctionary == oNarrationDictionary)
                return;

            if (m_oNarrationDicctionary != null)
            {
                m_oNarrationDicctionary?.Dispose();
            }

            // The old set must be disposed before the new one initializes, because both may share
            // the same behaviour assets and Initialize appends to their delegate lists.
            m_oNarrationDicctionary = oNarrationDictionary;
            m_oNarrationDicctionary.Initialize();
        }

        #endregion
        #region private methods
        /// <summary>
        /// Evaluates within the narration dictionary. If it has a correct type then evaluates the INarrationAvailability. If there's no message displayed then check for priority Narrations. This last one if has a valid type it gets executed without checking flag.
        /// </summary>
        void EvaluateByType(ICommentatorEvent oEvent)
        {
            // Ordinary lookup runs first; an event type with no ordinary behaviour is never tried
            // as a priority event either.
            if (oEvent == null) return;
            // If it has a valid type evaluate
            if (!m_oNarrationDicctionary.TryGetNarrationBehaviourType(oEvent, out INarrable narrationBehaviour))
                return;
            // Only will narrate in the practice mode if the narrator behaviour has the bool "m_bCanNarrateInPracticeMode" set to true
            if (SceneSingleton<GameCommon>.Instance.isPractice() && !narrationBehaviour.m_bCanNarrateInPracticeMode)
                return;
            // We can perform narration actions
            if (CanPerformNarrationAction())
            {
                narrationBehaviour.EvaluateNarrationEvent(oEvent);
            }
            else
            {
                // Busy narrator: the ordinary behaviour may still record the event, then the
                // priority set may interrupt with its own line.
                narrationBehaviour.EvaluateNarrationWhenUnavailable(oEvent);
                CheckPriorityNarrationEvent(oEvent);
            }
        }
        /// <summary>
        /// Priority behaviours skip the busy check and call NarrateEvaluatedAction, which stops
        /// whatever is playing.
        /// </summary>
        void CheckPriorityNarrationEvent(ICommentatorEvent oEvent)
        {
            if (!m_oNarrationDicctionary.TryGetNarrationBehaviourType(oEvent, out INarrable narrationBehaviour, true))
                return;
            narrationBehaviour.EvaluateNarrationEvent(oEvent);
        }

        /// <summary>
        /// Stops the current line even when the new sound has no clip, so a clipless sound silences
        /// the narrator without resetting the busy timer.
        /// </summary>
        public void NarrateEvaluatedAction(NarrationSound narrationSound)
        {
            // The audio manager stops first
            SceneSingleton<AudioManager>.Instance.stop(ref m_oLastAdioSource);

            // If there's no audio clip no need to continue executing the method
            if (narrationSound.Clip == null) 
                return;

            // If the last audio source is not null. We destroy that gameobject. Then we play the next narration clip
            if (m_oLastAdioSource != null)
            {
                Utils.destroy(m_oLastAdioSource?.gameObject, 0f);
            }

            // The new line's start time and length decide when the next ordinary event may speak.
            m_oLastAdioSource = SceneSingleton<AudioManager>.Instance.playAudioClipNarrator(narrationSound.Clip);
            m_fLastTimeNarrationPerformed = GameplayManager.TimersTime;
            // Example: a 3 s clip with a 1.5 s gap blocks ordinary narration for 4.5 s of
            // TimersTime.
            m_fLastNarrationDuration = narrationSound.Clip.length + _addedTimeBeteweenNarrations;
        }

        private bool CanPerformNarrationAction()
        {
            // Both fields start at 0, so the first event is always allowed.
            return (GameplayManager.TimersTime - m_fLastTimeNarrationPerformed >= m_fLastNarrationDuration);
        }

        // Listens from the scene's start: the menus narrate as well as the matches.
        void Start() => StartReceivingNarrations();

        void OnDestroy()
        {
            // Unsubscribes and releases the active dictionary when the scene object goes away.
            Dispose();
        }

        public void Dispose()
        {
            if (m_oNarrationDicctionary != null)
            {
                m_oNarrationDicctionary.Dispose();
            }
            m_oDisposables.Dispose();
            oNarratorLanguageSelector.Dispose();
        }

        #endregion
    }

}
