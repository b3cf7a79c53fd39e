/*
 * Runs the screen shown between periods and after a match. On enable it fills in team names, icons
 * and scores. If the match is over, it also records playoff and achievement stats, builds award
 * slots by moving the winning players' avatars under them, gathers unlockable rewards, chooses the
 * buttons, subscribes to the "rewards" event and closes out a season or playoffs match. Otherwise
 * it only picks the second-half or overtime title. showUnlockables and Update run the rewards
 * reveal and restore the buttons afterwards. OnDisable unsubscribes and, through resetUI, returns
 * the moved avatars to their teams.
 */
using RTLTMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace bounce
{
    public class EndMatchUI : MonoBehaviour
    {
        [SerializeField] private RTLTextMeshPro m_oNameTeam0;
        [SerializeField] private RTLTextMeshPro m_oNameTeam1;
        [SerializeField] private RTLTextMeshPro m_oScoreLeft;
        [SerializeField] private RTLTextMeshPro m_oScoreRight;
        [SerializeField] private Image m_oLeftLogo;
        [SerializeField] private Image m_oRightLogo;

        //visual change for Playoffs
        [SerializeField] private GameObject m_oTitleSecondHalf;
        [SerializeField] private GameObject m_oTitleOvertime;
        [SerializeField] private GameObject m_oTitleEndMatch;

        public GameObject m_oButtonRematch;
        public GameObject m_oButtonContinue;
        public GameObject m_oButtonRewards;

        [SerializeField] private GameObject m_oAwards;
        [SerializeField] private List<AwardUI> m_aoAwardUI;

        /// <summary>
        /// Rewards gathered on enable and handed to UnlockablesManager when the "rewards" event
        /// fires.
        /// </summary>
        private List<Unlockable> m_aoUnlockables = new List<Unlockable>();
        /// <summary>
        /// Award winners, each paired with the stat that earned the award; resetUI walks the same
        /// list to return their avatars.
        /// </summary>
        private List<Pair<PlayerEntity, PlayerMatchStat>> m_aoAwards = new List<Pair<PlayerEntity, PlayerMatchStat>>();

        private bool m_bWasASeasonGame = false;
        private bool m_bWasAPlayOffsGame = false;

        /// <summary>
        /// True while the rewards reveal is running; Update polls for its end.
        /// </summary>
        private bool m_bShowingUnlockables = false;

        /// <summary>
        /// Set on each enable and cleared by resetUI, so the avatar return runs at most once per
        /// enable even if resetUI is called before OnDisable.
        /// </summary>
        private bool m_bNeedsReset;

        private void OnEnable()
        {
            m_bNeedsReset = true;

            SceneSingleton<MenuNavigation>.Instance.setEnabled(true);

            StateMachineSingleton<GameplayManager>.Instance.resetFacing();
            SceneSingleton<InGameUI>.Instance.setScoreBoardVisibility(false);
            SceneSingleton<InGameUI>.Instance.showVictory(false);

            MatchState matchState = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState;

            m_oNameTeam0.text = matchState.m_aoTeam0.DisplayName;
            m_oNameTeam1.text = matchState.m_aoTeam1.DisplayName;

            m_oLeftLogo.sprite = matchState.m_aoTeam0.getIcon();
            m_oRightLogo.sprite = matchState.m_aoTeam1.getIcon();

            m_oScoreLeft.text = matchState.m_aiScore[0].ToString();
            m_oScoreRight.text = matchState.m_aiScore[1].ToString();

            // Award slots are shown only for a finished match.
            m_oAwards.SetActive(matchState.m_bMatchFinished);

            GameObject tTitleShowing;
            if (matchState.m_bMatchFinished) {
                m_bWasAPlayOffsGame = SceneSingleton<PlayOffsManager>.Instance.IsPlayingPlayOffs;

                tTitleShowing = m_oTitleEndMatch;

                if (matchState.m_bMatchFinished && !matchState.m_bMatchAbandon)
                {
                    // Update stats
                    if (m_bWasAPlayOffsGame)
                    {

                        // A playoff win is counted only for the side with the higher score, and
                        // only if that team is human. A tie counts for neither side.
                        if (matchState.m_aiScore[0] > matchState.m_aiScore[1]
                            && StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0].isHumanTeam())
                        {
                            SceneSingleton<ProgressManager>.Instance.addStat(ProgressStatEnum.PLAYOFF_MATCHES_WON, 1);
                        }
                        else if (matchState.m_aiScore[0] < matchState.m_aiScore[1]
                            && StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1].isHumanTeam())
                        {
                            SceneSingleton<ProgressManager>.Instance.addStat(ProgressStatEnum.PLAYOFF_MATCHES_WON, 1);
                        }
                    }
                }

                m_aoAwards = SceneSingleton<AwardsManager>.Instance.calculateAwards();

                // The loop walks the UI slots, not the awards. Slots beyond the award count are
                // hidden, and awards beyond the slot count are not shown.
                for (int i = 0; i < m_aoAwardUI.Count; ++i)
                {
                    m_aoAwardUI[i].gameObject.SetActive(i < m_aoAwards.Count);

                    if (i < m_aoAwards.Count)
                    {
                        PlayerEntity pPlayer = m_aoAwards[i].First;
                        PlayerMatchStat pStats = m_aoAwards[i].Second;

                        // Player ids start at 0, so id 0 shows as P1.
                        m_aoAwardUI[i].m_oPlayer.text = "P" + (pPlayer.m_iPlayerId + 1);

                        Award pAward = SceneSingleton<AwardsManager>.Instance.getAward(pStats.m_eStat);
                        // Award index 0 becomes "01", which gives keys such as award01_title and
                        // award01_desc.
                        string sNumAward = (pAward.m_iIndex + 1).ToString("D2");
                        m_aoAwardUI[i].m_oTitle.text = Localization.getTranslation("achievements_awards", "award"+sNumAward+"_title");

                        // A whole value such as 12.0 is written as "12", and any other value, such
                        // as 12.5, is written with one decimal as "12.5". The [X] variable exists
                        // only for the description lookup below.
                        if (Utils.approximately(pStats.m_fValue - Mathf.Floor(pStats.m_fValue), 0.0f)) {
                            Localization.setGlobalVariable("[X]", pStats.m_fValue.ToString("f0"));
                        } else {
                            Localization.setGlobalVariable("[X]", pStats.m_fValue.ToString("f1"));
                        }

                        m_aoAwardUI[i].m_oStat.text = Localization.getTranslation("achievements_awards", "award"+sNumAward+"_desc", true);
                        Localization.removeGlobaVariable("[X]");

                        // Zeroes the player's velocity, turns off facing updates, resets it and
                        // sets its wanted forward to Vector3.forward before it is moved under the
                        // slot.
                        pPlayer.m_vVelocity = Vector2.zero;
                        pPlayer.setUpdateFacing(false);

                        pPlayer.resetPlayer();
                        pPlayer.toGameStopped(false);
                        pPlayer.setWantedForward(Vector3.forward, true);

                        // Moves the avatar under the slot's avatar position and onto the UI layer,
                        // then zeroes its local transform so it sits exactly at that spot. resetUI
                        // later undoes the parenting and the layer.
                        UnityUtils.setParent(pPlayer.transform, m_aoAwardUI[i].m_oAvatarPosition, true, true);
                        pPlayer.m_oPlayerRendererController.setLayer(LayerManager.ms_iLayerUI);

                        pPlayer.transform.localPosition = Vector3.zero;
                        pPlayer.transform.localScale = Vector3.one;
                        pPlayer.transform.localRotation = Quaternion.identity;
                        pPlayer.m_oVisual.localRotation = Quaternion.identity;
                        Utils.play(pPlayer.getAnimator(), pAward.m_sAnimation, false);

                        // The award ball is shown only for awards flagged with m_bBall.
                        if (pAward.m_bBall) {
                            pPlayer.m_oPlayerVisual.showAwardsBall(true, false, "");
                        }
                    }
                }

                if (!matchState.m_bMatchAbandon)
                {
                    // Matches played
                    StateMachineSingleton<AchievementsManager>.Instance.matchPlayed();
                }

                // Team spirit
                int iMax = -1, iTeamIndex = 0, iAvatarIndex = 0;
                // Finds the single player with the highest SCORE stat across all teams. The strict
                // comparison keeps the first player found on a tie, and because iMax starts at -1,
                // any score of 0 or more replaces it.
                for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoTeams.Count; ++i)
                {
                    TeamEntity team = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[i];
                    for (int j = 0; j < team.m_aoPlayers.Length; ++j)
                    {
                        int iScore = (int)team.m_aoAvatarStats[j].getStatValue(eAwardStat.SCORE);
                        if (iScore > iMax)
                        {
                            iMax = iScore;
                            iTeamIndex = i;
                            iAvatarIndex = j;
                        }
                    }
                }

                TeamEntity goalTeam = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[iTeamIndex];
                // The avatar list of the team's MyTeam is indexed with the player index j found
                // above.
                AvatarData oWinner = goalTeam.MyTeam.getAvatars()[iAvatarIndex];

                // The team-spirit check runs only when the top scorer is on a human team and is a
                // mascot avatar.
                if (goalTeam.isHumanTeam() && oWinner.m_eAvatarType == eAvatarType.MASCOT)
                {
                    StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.TEAM_SPIRIT);
                }

                // Rewards
                m_aoUnlockables.Clear();

                if (!matchState.m_bMatchAbandon)
                {
                    // Team rewards and win stats go only to a human team that won. A tie or a CPU
                    // win gives none here.
                    if (matchState.m_aiScore[0] > matchState.m_aiScore[1]
                            && StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0].isHumanTeam())
                    {
                        // Team rewards
                        m_aoUnlockables.AddRange(StateMachineSingleton<UnlockablesManager>.Instance.matchWon(matchState.m_aoTeam0.m_iTeamUniqueId));

                        // Stats...
                        StateMachineSingleton<AchievementsManager>.Instance.matchWon(SceneSingleton<GameCommon>.Instance.getMatchSettings().m_oTeam0.m_iTeamUniqueId);

                        // A blowout needs a margin above 25: 60 to 34 qualifies, but 60 to 35 does
                        // not.
                        if (matchState.m_aiScore[0] - matchState.m_aiScore[1] > 25)
                        {
                            StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.BLOWOUT);
                        }
                    }
                    else if (matchState.m_aiScore[0] < matchState.m_aiScore[1]
                            && StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1].isHumanTeam())
                    {
                        // Team rewards
                        m_aoUnlockables.AddRange(StateMachineSingleton<UnlockablesManager>.Instance.matchWon(matchState.m_aoTeam1.m_iTeamUniqueId));

                        // Stats...
                        StateMachineSingleton<AchievementsManager>.Instance.matchWon(SceneSingleton<GameCommon>.Instance.getMatchSettings().m_oTeam1.m_iTeamUniqueId);

                        if (matchState.m_aiScore[1] - matchState.m_aiScore[0] > 25)
                        {
                            StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.BLOWOUT);
                        }
                    }
                }

                // Give the recent achievements unlocked
                while (SaveManager.saveData.m_aoUnlockedAchievements.Count > 0)
                {
                    // The loop ends only as the list shrinks, so giveAchievementUnlockable must
                    // remove the entry it is passed.
                    Utils.addIfNotNull(m_aoUnlockables, StateMachineSingleton<UnlockablesManager>.Instance.giveAchievementUnlockable(SaveManager.saveData.m_aoUnlockedAchievements[0]));
                }

                // Give progress levels rewards
                m_aoUnlockables.AddRange(StateMachineSingleton<UnlockablesManager>.Instance.giveProgressUnlockables());

                // A finished, non-abandoned match with no other rewards falls back to one random
                // unlockable.
                if (m_aoUnlockables.Count == 0 && !matchState.m_bMatchAbandon)
                {
                    Utils.addIfNotNull(m_aoUnlockables, StateMachineSingleton<UnlockablesManager>.Instance.calculateRandomUnlockable());

                }

                m_bWasASeasonGame = SceneSingleton<SeasonManager>.Instance.IsPlayingSeasonMatch;

                bool bShowUnlockables = m_aoUnlockables.Count > 0;

                // Rematch is offered only when no rewards are pending, the match was neither a
                // season nor a playoffs match, and RewiredManager's m_requirePlayers is set.
                m_oButtonRematch.SetActive(!bShowUnlockables && !m_bWasASeasonGame && !m_bWasAPlayOffsGame && SceneSingleton<RewiredManager>.Instance.m_requirePlayers);
                m_oButtonContinue.SetActive(!bShowUnlockables);
                // Continue and Rewards are mutually exclusive, depending on whether there are
                // rewards to show.
                m_oButtonRewards.SetActive(bShowUnlockables);

                if (bShowUnlockables) {
                    SceneSingleton<AvatarResources>.Instance.onLoadDone();
                }

                // showUnlockables runs when the "rewards" event fires, and OnDisable stops
                // listening.
                SceneSingleton<EventManager>.Instance.StartListening("rewards", showUnlockables);

                // Remove Players from team
                for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoTeams.Count; ++i)
                {
                    // Every team's players go back to CPU control once the match is over.
                    StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[i].setAllPlayersToCpu();
                }

                GameUtils.ms_oBall.releaseBall();
                // Make sure Ball staying inside the visual bounds (it could have been left outside of the bounds if the match was abandoned)
                GameUtils.ms_oBall.transform.position = Vector3.zero + GameUtils.ms_oBall.m_fRadius * Vector3.up;

                // If both flags are set, the season branch below wins because it is checked first.
                if (m_bWasASeasonGame && m_bWasAPlayOffsGame) {
                    Debug.LogError("A MATCH HAS ENDED BEING SEASON AND PLAYOFFS, ITS NOT A CORRECT STATE");
                }

                if (!matchState.m_bMatchAbandon)
                {
                    // Completing the match clears the matching playing flag and sets its
                    // coming-from flag.
                    if (m_bWasASeasonGame)
                    {
                        MarkSeasonMatchAsCompleted(matchState);
                    }
                    else if (m_bWasAPlayOffsGame)
                    {
                        MarkPlayOffsMatchAsCompleted(matchState);
                    }
                }
                else
                {
                    // An abandoned match clears both playing flags without marking any match as
                    // completed.
                    SceneSingleton<SeasonManager>.Instance.IsPlayingSeasonMatch = false;
                    SceneSingleton<PlayOffsManager>.Instance.IsPlayingPlayOffs = false;
                }
            }
            else
            {
                // Period 4 with unequal scores shows the second-half title. Any other period, or a
                // tie in period 4, shows the overtime title.
                MatchState matchState2 = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState;

                // Detect if we are in the second half or in an Overtime
                if (matchState2.m_iPeriod == 4 && matchState2.m_aiScore[0] != matchState2.m_aiScore[1])
                {
                    tTitleShowing = m_oTitleSecondHalf;
                }
                else
                {
                    tTitleShowing = m_oTitleOvertime;
                }

                // Before the match ends, only Continue is offered.
                m_oButtonContinue.SetActive(true);
                m_oButtonRematch.SetActive(false);
                m_oButtonRewards.SetActive(false);
            }

            // Exactly one of the three titles ends up active.
            m_oTitleSecondHalf.SetActive(tTitleShowing == m_oTitleSecondHalf);
            m_oTitleOvertime.SetActive(tTitleShowing == m_oTitleOvertime);
            m_oTitleEndMatch.SetActive(tTitleShowing == m_oTitleEndMatch);

            m_bShowingUnlockables = false;
        }

        private void MarkSeasonMatchAsCompleted( MatchState oMatchState )
        {
            SceneSingleton<SeasonManager>.Instance.MarkSeasonMatchAsCompleted( oMatchState );
            SceneSingleton<SeasonManager>.Instance.ComingFromSeason = true;
            SceneSingleton<SeasonManager>.Instance.IsPlayingSeasonMatch = false;
        }

        private void MarkPlayOffsMatchAsCompleted( MatchState oMatchState )
        {
            SceneSingleton<PlayOffsManager>.Instance.MarkPlayOffsMatchAsCompleted( oMatchState );
            SceneSingleton<PlayOffsManager>.Instance.IsComingFromPlayOffs = true;
            SceneSingleton<PlayOffsManager>.Instance.IsPlayingPlayOffs = false;
        }

        private void showUnlockables()
        {
            // Update re-enables Continue once UnlockablesManager reports that it has finished.
            StateMachineSingleton<UnlockablesManager>.Instance.showUnlockables(m_aoUnlockables);
            m_oButtonRewards.SetActive(false);
            EventSystem.current.SetSelectedGameObject(m_oButtonContinue.gameObject);
            m_bShowingUnlockables = true;
        }

        private void Update()
        {
            if (m_bShowingUnlockables && StateMachineSingleton<UnlockablesManager>.Instance.isFinished())
            {
                m_bShowingUnlockables = false;
                // Rematch stays off for season and playoffs matches, while Continue comes back and
                // takes the selection.
                m_oButtonRematch.SetActive(!m_bWasASeasonGame && !m_bWasAPlayOffsGame);
                m_oButtonContinue.SetActive(true);

                EventSystem.current.SetSelectedGameObject(m_oButtonContinue.gameObject);
            }
        }

        private void OnDisable()
        {
            // The null-conditional calls skip any singleton whose Instance is null at this point.
            StateMachineSingleton<GameplayManager>.Instance?.resetFacing();
            SceneSingleton<InGameUI>.Instance?.setScoreBoardVisibility(true);
            SceneSingleton<MenuNavigation>.Instance?.setEnabled(false);
            SceneSingleton<EventManager>.Instance?.StopListening("rewards", showUnlockables);

            // Returns the award avatars to their teams unless resetUI has already run since the
            // last enable.
            resetUI();
        }

        public void resetUI() {
            if (!m_bNeedsReset) {
                return;
            }
            m_bNeedsReset = false;

            if (m_oAwards != null) { 
                //Reset from gameobject
                for (int i = 0; i < m_aoAwards.Count; ++i)
                {
                    // Each award winner is reparented under its own team's transform, has its
                    // local transform zeroed and has its renderer layer restored.
                    UnityUtils.setParent(m_aoAwards[i].First.transform, m_aoAwards[i].First.m_oMyTeam.transform, true, true);
                    m_aoAwards[i].First.transform.localPosition = Vector3.zero;
                    m_aoAwards[i].First.transform.localRotation = Quaternion.identity;
                    m_aoAwards[i].First.transform.localScale = Vector3.one;
                    m_aoAwards[i].First.m_oPlayerRendererController.resetLayer();
                }
            }
        }
    }
}
