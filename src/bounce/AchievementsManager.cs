using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;

namespace bounce
{
    /// <summary>
    /// Keeps the achievement list, adds the match, season and playoff events to the saved totals,
    /// completes the achievements they reach and shows each new one through the Idle and Show
    /// states.
    /// </summary>
    public class AchievementsManager : StateMachineSingleton<AchievementsManager>
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        public List<Achievement> m_achievements = new List<Achievement>();

        [SerializeField]
        private State m_oIdle;
        [SerializeField]
        private State m_oShow;
        [SerializeField]
        private RTLTextMeshPro m_oText;
        [SerializeField]
        private Image m_oImage;

        private List<Achievement> m_aoQueue = new List<Achievement>();

        // ================================================================ //
        // STATE
        // ================================================================ //

        public override void update()
        {
            base.update();

            // Each return to Idle ends the notice on show; the next completed achievement follows.
            if (m_aoQueue.Count > 0 && m_oIdle.enabled)
            {
                m_oText.text = m_aoQueue[0].getName();
                m_oImage.sprite = m_aoQueue[0].m_completedImage;
                m_aoQueue.RemoveAt(0);
                m_oShow.changeToMe();
            }
        }

        // ================================================================ //
        // ACHIEVEMENTS
        // ================================================================ //

        /// <summary>
        /// Completes the achievements of the type not completed yet: a single-event one because its
        /// event happened, a counted one (a saved total of Achievement.getProgress) once its total
        /// reaches the requirement, at least 1.
        /// </summary>
        public void checkAchievements(AchievementType _eType)
        {
            foreach (Achievement oAchievement in m_achievements)
            {
                if (oAchievement.m_achievementType == _eType && !oAchievement.isCompleted()
                    && (_eType >= AchievementType.TAKE_THE_LEAD || oAchievement.getProgress() >= Mathf.Max(oAchievement.m_requirement, 1)))
                {
                    oAchievement.complete();
                }
            }
        }

        /// <summary>
        /// Called by Achievement.complete the first time, to show the achievement.
        /// </summary>
        public void queueAchievement(Achievement _oAchievement)
        {
            m_aoQueue.Add(_oAchievement);
        }

        // ================================================================ //
        // MATCH
        // ================================================================ //

        public void scored(int _iPoints, bool _bDunk)
        {
            SaveManager.saveData.m_iScore += _iPoints;
            if (_iPoints == 2) SaveManager.saveData.m_iScored2Points++;
            else if (_iPoints == 3) SaveManager.saveData.m_iScored3Points++;
            if (_bDunk) SaveManager.saveData.m_iDunks++;

            checkAchievements(AchievementType.MAKE_IT_RAIN);
            checkAchievements(AchievementType.INSIDE_MAN);
            checkAchievements(AchievementType.NIGHT_NIGHT);
            checkAchievements(AchievementType.POSTERIZE);
        }

        public void pass()
        {
            SaveManager.saveData.m_iPasses++;
            checkAchievements(AchievementType.DROPPING_DIMES);
        }

        public void block()
        {
            SaveManager.saveData.m_iBlocks++;
            checkAchievements(AchievementType.NOT_IN_MY_HOUSE);
        }

        public void alleyOop()
        {
            SaveManager.saveData.m_iAlleyOop++;
            checkAchievements(AchievementType.LOB_CITY);
        }

        public void buzzBeater()
        {
            SaveManager.saveData.m_i_BuzzBeaters++;
            checkAchievements(AchievementType.CLUTCH);
        }

        public void rebound()
        {
            SaveManager.saveData.m_iRebounds++;
            checkAchievements(AchievementType.CRASH_THE_BOARDS);
        }

        public void fakeShoot()
        {
            SaveManager.saveData.m_iFakeShots++;
            checkAchievements(AchievementType.FAKE);
        }

        /// <summary>
        /// End of a match not abandoned; the totals gathered during it are written here.
        /// </summary>
        public void matchPlayed()
        {
            SaveManager.saveData.m_iMatchesPlayed++;
            checkAchievements(AchievementType.COURT_ENTHUSIAST);
            SaveManager.save();
        }

        /// <summary>
        /// A human win with the team: the team joins the mastery list of its conference once.
        /// Teams of neither conference list count for none.
        /// </summary>
        public void matchWon(int _iTeamId)
        {
            BasketTeamManager oTeams = SceneSingleton<BasketTeamManager>.Instance;

            if (oTeams.GetWesternTeams().Exists(o => o.m_iTeamUniqueId == _iTeamId))
            {
                Utils.addIfNotContains(SaveManager.saveData.m_aiWesternConferenceMastery, _iTeamId);
            }
            else if (oTeams.GetEasternTeams().Exists(o => o.m_iTeamUniqueId == _iTeamId))
            {
                Utils.addIfNotContains(SaveManager.saveData.m_aiEasternConferenceMastery, _iTeamId);
            }

            checkAchievements(AchievementType.WILD_WEST);
            checkAchievements(AchievementType.EASTERN_TRAVELS);
            checkAchievements(AchievementType.LEAGUE_LOVE);
            SaveManager.save();
        }

        // ================================================================ //
        // SEASON AND PLAYOFFS
        // ================================================================ //

        /// <summary>
        /// The human team ended the regular season first of its conference, east or west.
        /// </summary>
        public void regularSeasonEastFirstPosition(BasketTeam.eConference _eConference)
        {
            if (_eConference == BasketTeam.eConference.EASTERN)
            {
                SaveManager.saveData.m_iEastSeasonsRegularFirstRank++;
                checkAchievements(AchievementType.BEAST_OF_THE_EAST);
            }
            else
            {
                SaveManager.saveData.m_iWestSeasonsRegularFirstRank++;
                checkAchievements(AchievementType.BEST_IN_THE_WEST);
            }
            SaveManager.save();
        }

        /// <summary>
        /// The season's finals series was won.
        /// </summary>
        public void nbaFinalsSeries()
        {
            SaveManager.saveData.m_iSeasonsWon++;
            checkAchievements(AchievementType.CHAMPIONSHIP_RING);
            SaveManager.save();
        }

        /// <summary>
        /// The playoffs mode was won without simulated matches.
        /// </summary>
        public void playOffsModeWon()
        {
            SaveManager.saveData.m_iPlayOffsWon++;
            checkAchievements(AchievementType.PLAYERS_ONLY);
            SaveManager.save();
        }

        /// <summary>
        /// A final won 4-0 in a best of 7, in the playoffs mode or the season.
        /// </summary>
        public void playOffsBestOf7()
        {
            SaveManager.saveData.m_iBestOf7PlayOffsWon++;
            checkAchievements(AchievementType.CLEAN_SWEEP);
            SaveManager.save();
        }
    }
}
