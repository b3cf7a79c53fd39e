/*
 * Holds the state of one match: the score of two teams, the period clock, the possession clock,
 * and flags that keep timed sounds and narration to once per period. Each update() call advances
 * the period clock only while the ball is in play and advances the possession clock while a team
 * holds the ball. It also fires the timed audio and events and reports whether the period time has
 * run out. advancePeriod() then clears the per-period flags and either ends the match or moves to
 * the next period. resetMatch() returns everything to the first period, and startMatch() and
 * restartMatch() wrap it with their own flags.
 */
using UnityEngine;

namespace bounce {
    public class MatchState {
        private const int PERIOD_COUNT = 4;

        [Range(0f, 1f)]
        public float m_fDifficulty = 1f;

        public bool m_bJumpWonTeam0 = true;
        public float m_fPeriodTotalTime = 120f;
        /// <summary>
        /// Index 0 pairs with m_aoTeam0 and index 1 with m_aoTeam1 in MarkTournamentMatchCompleted
        /// and getWinner.
        /// </summary>
        public int[] m_aiScore = new int[2];
        private bool m_bPeriodSoundDone;
        private bool m_bPeriodNarrationDone;
        private bool m_bHalfPeriodSoundsDone;
        public bool m_bMatchStarted;
        public int m_iPeriod;
        public bool m_bMatchFinished;
        public float m_fPossessionTime;
        public bool m_bMatchAbandon;
        public float m_fMaxPossessionTime = 12f;

        private bool m_bMatchRestarted;
        private float m_fPeriodElapsedTime;
        private float m_fDeltaTime;
        private System.Collections.Generic.List<UnityEngine.Event> m_aoEvents = new System.Collections.Generic.List<UnityEngine.Event>();
        /// <summary>
        /// Keys 1 to 3 are the whole seconds left in the period at which the quarter end event
        /// fires; each becomes true once it has fired.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, bool> m_bQuarterEventsDone = new System.Collections.Generic.Dictionary<int, bool>();
        public string m_sTime;
        private string m_sPossessionTime;
        public BasketTeam m_aoTeam0;
        public BasketTeam m_aoTeam1;

        private CompositeDisposable m_oDisposable = new CompositeDisposable();

        public MatchState(bool _bRestartMatch = false) {
            this.m_bMatchRestarted = _bRestartMatch;
        }

        public void startMatch() {
            this.m_bMatchStarted = true;
            this.resetMatch();
        }

        public void resetMatch() {
            this.m_bPeriodSoundDone = false;
            this.m_iPeriod = 0;
            this.m_bMatchFinished = false;
            this.m_bMatchAbandon = false;
            this.m_aiScore = new int[2];
            this.m_fPossessionTime = 0f;
            this.m_fPeriodElapsedTime = 0f;
            this.m_bPeriodNarrationDone = false;
            this.m_bHalfPeriodSoundsDone = false;
            // The keys must be re-added here because CheckQuarterEvents indexes the dictionary
            // directly and would throw on a missing key.
            ResetQuarterEvents();
            this.m_aoEvents.Clear();
        }

        private void ResetQuarterEvents() {
            this.m_bQuarterEventsDone.Clear();
            this.m_bQuarterEventsDone.Add(1, false);
            this.m_bQuarterEventsDone.Add(2, false);
            this.m_bQuarterEventsDone.Add(3, false);
        }

        public void restartMatch() {
            resetMatch();
            this.m_bMatchRestarted = true;
        }

        private void OnFadedEnded(FadeEvent oEvent) {
            // Refreshes the displayed time from the period time remaining when the fade finishes.
            this.m_sTime = GameUtils.secondsToFormatedString(this.m_fPeriodTotalTime - this.m_fPeriodElapsedTime);
            m_oDisposable.Dispose();
        }

        public bool advancePeriod() {
            SignalBus.Subscribe<FadeEvent>(OnFadedEnded).AddTo(m_oDisposable);
            ResetQuarterEvents();
            this.m_bPeriodSoundDone = false;
            this.m_fPeriodElapsedTime = 0f;
            this.m_bPeriodNarrationDone = false;
            this.m_bHalfPeriodSoundsDone = false;

            int iCoinMoney = this.m_aiScore[0];
            int iGemMoney = this.m_aiScore[1];
            // The match ends only once period index 3 or later finishes with unequal scores; a tie
            // keeps adding periods. Example: 80 to 80 after period 3 moves m_iPeriod to 4, and 82
            // to 80 after that ends the match.
            if (this.m_iPeriod >= 3 && iCoinMoney != iGemMoney)
                this.m_bMatchFinished = true;
            else
                this.m_iPeriod++;
            return this.m_bMatchFinished;
        }

        /// <summary>
        /// Both the local score array and the team entity's own score grow, so the caller must pass
        /// the matching index and entity.
        /// </summary>
        public void score(int _iTeam, TeamEntity _oTeam, int _iPoints) {
            this.m_aiScore[_iTeam] += _iPoints;
            _oTeam.m_iScore += _iPoints;
        }

        /// <summary>
        /// Read and clear: a restart is reported once, then false until restartMatch sets it again.
        /// </summary>
        public bool consumeMatchRestarted() {
            bool bResult = this.m_bMatchRestarted;
            this.m_bMatchRestarted = false;
            return bResult;
        }

        public float getExcitementPercentage() {
            float fPeriodPercentage = 0.5f * Mathf.Clamp01(this.m_iPeriod / 3);
            // The elapsed-time half grows from 0 to 0.5 over a period; for example, 60 of 120
            // seconds adds 0.25.
            float fElapsedTimePercentage = 0.5f * this.m_fPeriodElapsedTime / this.m_fPeriodTotalTime;
            return Mathf.Clamp01(fPeriodPercentage + fElapsedTimePercentage);
        }

        public float getTimePressureMultiplier() {
            // With a total of float.MaxValue the multiplier stays 1. Otherwise it rises from 1 to
            // 1.5 over the period; for example, 60 of 120 seconds elapsed gives 1.25.
            if (this.m_fPeriodTotalTime != float.MaxValue)
                return 1f + (this.m_fPeriodElapsedTime / (this.m_fPeriodTotalTime * 2));
            else
                return 1f;
        }

        public float getPossessionTimeLeft() {
            // Returns whichever clock runs out first. Example: 120 total with 115 elapsed leaves
            // 5, and a 12 maximum with 3 used leaves 9, so 5 is returned.
            if ((this.m_fPeriodTotalTime - this.m_fPeriodElapsedTime) <= (this.m_fMaxPossessionTime - this.m_fPossessionTime))
                return (this.m_fPeriodTotalTime - this.m_fPeriodElapsedTime);
            else
                return (this.m_fMaxPossessionTime - this.m_fPossessionTime);
        }

        public float getPeriodTimeLeft() { return m_fPeriodTotalTime - m_fPeriodElapsedTime; }

        public string getPossessionTimeLeftFormatted() {
            float fTime = getPossessionTimeLeft();
            // From 5 seconds up, the value is rounded up to a whole number, so 7.2 shows 8. Below
            // 5 it shows one decimal, clamped to never go negative, so 4.26 shows 4.3.
            if (fTime >= 5f)
                m_sPossessionTime = Mathf.CeilToInt(fTime).ToString();
            else {
                fTime = Mathf.Max(0, fTime);
                m_sPossessionTime = fTime.ToString("f1");
            }

            return m_sPossessionTime;
        }

        public bool update() {
            // Time counts only while the ball is in play, so both the period and possession clocks
            // freeze between plays.
            this.m_fDeltaTime = (StateMachineSingleton<GameplayManager>.Instance.BallInPlay) ? Time.deltaTime : 0f;
            this.m_fPeriodElapsedTime += m_fDeltaTime;

            // The possession time left is sampled before and after this frame's advance, so the
            // tick below plays only when its rounded-up value drops by a whole second.
            int iPossesionTimeLeft = Mathf.CeilToInt(getPossessionTimeLeft());
            PlayerEntity oPlayerBallBelongs = GameUtils.ms_oBall.PlayerLastTouched;
            // The possession clock runs when a team holds the ball, or when the ball was last
            // touched by a player of the team stored as the previous team.
            if (StateMachineSingleton<GameplayManager>.Instance.TeamPossession != null
                    || (oPlayerBallBelongs != null && oPlayerBallBelongs.m_oMyTeam == StateMachineSingleton<GameplayManager>.Instance.PresviousTeam)) {
                this.m_fPossessionTime += this.m_fDeltaTime;
            }

            int iPeriodTimeLeft = Mathf.CeilToInt(this.m_fPeriodTotalTime - this.m_fPeriodElapsedTime);
            // Fires once per period, on the first frame with 10 or fewer whole seconds left, and
            // carries that count.
            if (iPeriodTimeLeft <= 10 && this.m_bPeriodNarrationDone == false) {
                SignalBus.AbstractFire(new TimeLeftNarrationEvent(iPeriodTimeLeft), true);
                m_bPeriodNarrationDone = true;
            }

            CheckQuarterEvents(iPeriodTimeLeft);

            // The organ music plays once per period, when half the period time has elapsed.
            if (this.m_fPeriodElapsedTime >= (this.m_fPeriodTotalTime / 2) && this.m_bHalfPeriodSoundsDone == false) {
                SceneSingleton<AudioManager>.Instance.playSoundUnitByName("OrganMusic", 1f, false);
                m_bHalfPeriodSoundsDone = true;
            }

            this.m_sTime = GameUtils.secondsToFormatedString(iPeriodTimeLeft);

            int iNewPossesionTimeLeft = Mathf.CeilToInt(getPossessionTimeLeft());
            // Ticks play only while the possession has not expired and the rounded-up time left is
            // at or below the manager's start threshold.
            if (isPossessionEnded() == false && iNewPossesionTimeLeft <= StateMachineSingleton<GameplayManager>.Instance.m_iShotTicTacClockSoundStart
                    && iNewPossesionTimeLeft < iPossesionTimeLeft)
                StateMachineSingleton<GameplayManager>.Instance.m_oShotClockTicTac.play(1f, false);

            if (isPeriodTimeEnded() && this.m_bPeriodSoundDone == false) {
                this.m_bPeriodSoundDone = true;
                SceneSingleton<AudioManager>.Instance.playSoundUnit(StateMachineSingleton<GameplayManager>.Instance.m_oPeriodOver, 1f, false);
            }

            return isPeriodTimeEnded();
        }

        private void CheckQuarterEvents(int iTime) {
            // Only the last 3, 2 and 1 whole seconds are handled. Each fires the quarter end event
            // at most once per period, because its flag stays set until ResetQuarterEvents.
            if (iTime < 1 || iTime > 3)
                return;

            int iQuarterTime = iTime;
            if (m_bQuarterEventsDone[iQuarterTime])
                return;

            FENVERIXUtils.playEvents(StateMachineSingleton<GameplayManager>.Instance.m_oQuarterEndEvent, false);
            m_bQuarterEventsDone[iQuarterTime] = true;
        }

        public void abandonMatch() {
            // Abandoning jumps to period 3 with the period clock at its end, so isPeriodTimeEnded
            // reports true and the match counts as finished.
            this.m_iPeriod = 3;
            this.m_fPeriodElapsedTime = this.m_fPeriodTotalTime;
            this.m_bMatchAbandon = true;
            this.m_bMatchFinished = true;
        }

        public bool isPeriodTimeEnded() { return this.m_fPeriodElapsedTime >= this.m_fPeriodTotalTime; }

        public bool isPossessionEnded() { return this.m_fPossessionTime >= this.m_fMaxPossessionTime; }

        /// <summary>
        /// Passing false means the same team kept the ball; after the shot clock reset, this raises
        /// the same-team possession event.
        /// </summary>
        public void resetPossession(bool _bDifferentTeam = true) {
            this.m_fPossessionTime = 0;
            StateMachineSingleton<GameplayManager>.Instance.RestShootClock();
            if (_bDifferentTeam == false)
                SceneSingleton<EventManager>.Instance.TriggerEvent(HurryUp.EVENT_SAME_TEAM_POSSESSION);
        }

        public MatchState MarkTournamentMatchCompleted(int iPlayingID) {
            BasketTeam winnerTeam = null; // The winner of the match
            BasketTeam loserTeam = null; // The loser of the match

            int coinScore = m_aiScore[0];
            int gemScore = m_aiScore[1];

            if (coinScore > gemScore) {
                winnerTeam = m_aoTeam0;
                loserTeam = m_aoTeam1;
            } else if (gemScore > coinScore) {
                winnerTeam = m_aoTeam1;
                loserTeam = m_aoTeam0;
            }

            if (winnerTeam == null || loserTeam == null) {
                Debug.LogError("Error on season match ended, couldnt find the winner and loser team, verify match creation");
                return this;
            }

            return this;
        }


        public int getWinner() {
            // Team 0's id is returned only when its score is strictly higher; any other case
            // returns team 1's id.
            if (this.m_aiScore[0] > this.m_aiScore[1])
                return this.m_aoTeam0.m_iTeamUniqueId;
            return this.m_aoTeam1.m_iTeamUniqueId;
        }
    }
}
