/*
 * Narrates a received pass after a percentage roll. Besides random general praise, a random
 * normal-pass line and long or short lines by the ball timer, it rotates play-start lines for
 * neutral, home and away through a queue matched in order: Neutral, then Home, then Away, then
 * refilled. Each rotating check also waits out a cooldown measured from a stored timestamp.
 * Initialize builds the queue, RefreshDataForGame stamps the timestamps with the game timer and
 * Dispose empties the queue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "PassNarrationBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/PassNarrationBehaviour", order = 1)]
    public class PassNarrationBehaviour : NarrationBehaviour<BallRecivedEvent>
    {
        private enum PassSuccessfulType
        {
            PassShort,
            PassLong,
            PassNormal
        }
        /// <summary>
        /// Order of the play-start rotation held in m_aoActionsQueue.
        /// </summary>
        private enum eTeamActions
        {
            Neutral,
            Home,
            Away
        }

        [SerializeField]
        private AudioList _genericPraiseSounds;
        [SerializeField]
        AudioList m_oPlayStartHomeTeam;
        [SerializeField]
        AudioList m_oPlayStartAwayTeam;
        [SerializeField]
        AudioList m_oPlayStartNeutral;

        [SerializeField]
        private DictionaryWrapper<PassSuccessfulType> _passSuccesfulNarrationSoundsByType = new DictionaryWrapper<PassSuccessfulType>();

        [Range(0, 100)]
        [SerializeField]
        private float _chanceToNarrate;

        [Range(0, 100)]
        [SerializeField]
        private float _generalPraiseChance;

        [Range(0, 100)]
        [SerializeField]
        private float _normalPassSoundChance;

        [Range(0, 1)]
        [SerializeField]
        private float _shortPassDistance;

        [Range(0, 1)]
        [SerializeField]
        private float _longPassDistance;


        /// <summary>
        /// Seconds that must pass after a neutral line before another can play.
        /// </summary>
        [Range(0, 45)]
        [SerializeField]
        private float m_fMinimumTimeBetweenNeutrals = 20.0f;

        /// <summary>
        /// Seconds between home or away lines; both of those checks read and stamp
        /// m_fLastHomeNarrationTime, so they share one cooldown.
        /// </summary>
        [Range(0, 45)]
        [SerializeField]
        private float m_fMinimumTimeBetweenHomeAway = 20.0f;

        /// <summary>
        /// The front element is the only action allowed next; it is removed only when that action's
        /// check claims it.
        /// </summary>
        Queue<eTeamActions> m_aoActionsQueue = new Queue<eTeamActions>();

        private float m_fLastNeutralNarrationTime;
        private float m_fLastHomeNarrationTime;
        private float m_fLastHomeAwayTime;

        public override void Initialize()
        {
            base.Initialize();

            m_aoActionsQueue = new Queue<eTeamActions>(new[] { eTeamActions.Neutral, eTeamActions.Home, eTeamActions.Away});
        }

        public override void Dispose()
        {
            base.Dispose();
            m_aoActionsQueue.Clear();
        }

        public override void EvaluateNarrationEvent(ICommentatorEvent oEvent)
        {
            if (!CanNarrate())
            {
                return;
            }
            base.EvaluateNarrationEvent(oEvent);
        }

        /// <summary>
        /// Stamps each timestamp with the current game timer value, so cooldowns measured on that
        /// timer restart from this call.
        /// </summary>
        public override void RefreshDataForGame()
        {
            m_fLastNeutralNarrationTime = GameplayManager.TimersTime;
            m_fLastHomeNarrationTime = GameplayManager.TimersTime;
            m_fLastHomeAwayTime = GameplayManager.TimersTime;
        }

        bool IsNextAction(eTeamActions eTeamActions)
        {
            // An emptied queue, for example after Dispose or after Away was taken, is rebuilt so
            // the rotation restarts at Neutral.
            if(m_aoActionsQueue.Count == 0)
            {
                m_aoActionsQueue = new Queue<eTeamActions>(new[] { eTeamActions.Neutral, eTeamActions.Home, eTeamActions.Away });
            }
            var eNextAction = m_aoActionsQueue.Peek();
            // Only a match dequeues; asking for another action leaves the front in place. With
            // Home at the front, asking for Neutral returns false and Home stays first.
            if (eNextAction == eTeamActions)
            {
                m_aoActionsQueue.Dequeue();
            }

            return eNextAction == eTeamActions;
        }

        [NarrationCheck]
        bool TryNeutralAction(BallRecivedEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;

            // Reads Unity's real time since startup, not the game timer used by the home and away
            // checks.
            float fDeltaTime = Time.realtimeSinceStartup;
            if (fDeltaTime - m_fLastNeutralNarrationTime < m_fMinimumTimeBetweenNeutrals)
            {
                return false;
            }

            if (!IsNextAction(eTeamActions.Neutral))
            {
                return false;
            }

            // The timestamp moves only when both the cooldown and the rotation allow the line.
            m_fLastNeutralNarrationTime = fDeltaTime;

            narrationSound = m_oPlayStartNeutral;
            return true;
        }

        [NarrationCheck]
        bool TryHomeTeamAction(BallRecivedEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;

            float fDeltaTime = GameplayManager.TimersTime;
            // Blocks only when both hold: inside the cooldown and the receiver's team index
            // differs from m_iVsTeamId0. A receiver on that team skips the cooldown.
            if (fDeltaTime - m_fLastHomeNarrationTime < m_fMinimumTimeBetweenHomeAway && shootScoredEvent.PlayerRecived.m_oMyTeam.m_iTeamIndex != SceneSingleton<GameCommon>.Instance.getMatchSettings().m_iVsTeamId0)
            {
                return false;
            }

            if (!IsNextAction(eTeamActions.Home))
            {
                return false;
            }

            m_fLastHomeNarrationTime = fDeltaTime;

            narrationSound = m_oPlayStartHomeTeam;
            return true;
        }

        [NarrationCheck]
        bool TryAwayTeamAction(BallRecivedEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;

            float fDeltaTime = GameplayManager.TimersTime;
            // Mirror of the home test: inside the cooldown it blocks only a receiver whose team
            // index equals m_iVsTeamId0.
            if (fDeltaTime - m_fLastHomeNarrationTime < m_fMinimumTimeBetweenHomeAway && shootScoredEvent.PlayerRecived.m_oMyTeam.m_iTeamIndex == SceneSingleton<GameCommon>.Instance.getMatchSettings().m_iVsTeamId0)
            {
                return false;
            }

            if (!IsNextAction(eTeamActions.Away))
            {
                return false;
            }
            m_fLastHomeNarrationTime = fDeltaTime;

            narrationSound = m_oPlayStartAwayTeam;
            return true;
        }

        [NarrationCheck]
        bool TryGeneralPraise(BallRecivedEvent shootScoredEvent, out AudioList narrationSound)
        {
            // Inclusive roll: with 25, rolls below 25 give praise and 25 or more reject.
            if (Random.Range(0, 100f) >= _generalPraiseChance)
            {
                narrationSound = null;
                return false;
            }

            narrationSound = _genericPraiseSounds;
            return true;
        }

        [NarrationCheck]
        bool TryNormalPass(BallRecivedEvent shootScoredEvent, out AudioList narrationSound)
        {
            // Same roll scheme, using the normal-pass percent.
            if (Random.Range(0, 100f) >= _normalPassSoundChance)
            {
                narrationSound = null;
                return false;
            }

            narrationSound = _passSuccesfulNarrationSoundsByType.GetValue(PassSuccessfulType.PassNormal);
            return true;
        }

        [NarrationCheck]
        bool TryLongShortPass(BallRecivedEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Long is tested first; with short 0.3 and long 0.7, a timer of 0.5 matches neither
            // and rejects.
            if (shootScoredEvent.m_fBallTimer >= _longPassDistance)
            {
                narrationSound = _passSuccesfulNarrationSoundsByType.GetValue(PassSuccessfulType.PassLong);
                return true;
            }

            if (shootScoredEvent.m_fBallTimer <= _shortPassDistance)
            {
                narrationSound = _passSuccesfulNarrationSoundsByType.GetValue(PassSuccessfulType.PassShort);
                return true;
            }

            narrationSound = null;
            return false;
        }

        private bool CanNarrate()
        {
            // Applied before any check; <= with an inclusive roll means 100 passes every event.
            return Random.Range(0, 100f) <= _chanceToNarrate;
        }
    }
}
