/*
 * Describes one achievement, identified by m_id, and ties it to the save data held by SaveManager.
 * complete records the id in the saved completed list, saves, and queues the achievement for
 * display only the first time. It reports to the current platform and to UnlockablesManager on
 * every call. getProgress reads a counter from save data chosen by m_achievementType, and
 * hasProgress says whether that counter is worth showing. The name and description come from
 * localization keys built from the id.
 */
namespace bounce {
    using UnityEngine;

    [System.Serializable]
    public class Achievement
    {
	    /// <summary>
	    /// Key stored in the saved completed list and used to build the localization keys.
	    /// </summary>
	    public int m_id;
	    public AchievementType m_achievementType;
	    /// <summary>
	    /// Target count; values above 1 make hasProgress true.
	    /// </summary>
	    public int m_requirement;
	    public Sprite m_image;
        public Sprite m_completedImage;
		
	    public void complete () 
	    {
		    if(!isCompleted())
		    {
			    // Adding the id before anything else means a later call fails the isCompleted
			    // check, so this method never adds the same id twice.
			    SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aiAchievementsCompleted.Add(m_id);
                SaveManager.save ();
                StateMachineSingleton<AchievementsManager>.Instance.queueAchievement(this);
                DebugManager.log("Achivement unlocked: " + m_id, eLogFlags.MENU);
            }

            // The platform and unlockables notifications sit outside the isCompleted check, so
            // calling complete on a finished achievement repeats them without saving or queuing
            // again.
            PlatformManager.Current.UnlockChallenge(this);

            StateMachineSingleton<UnlockablesManager>.Instance.achievementUnlocked(m_id);
        }
	
	    public bool isCompleted()	
	    {
		    return SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aiAchievementsCompleted.Contains(m_id);
	    }

        public int getProgress()
        {
            // Each case returns a running total from save data, to be compared with m_requirement.
            switch (m_achievementType)
            {
                case AchievementType.WILD_WEST:
                    return SaveManager.saveData.m_aiWesternConferenceMastery.Count;

                case AchievementType.EASTERN_TRAVELS:
                    return SaveManager.saveData.m_aiEasternConferenceMastery.Count;

                case AchievementType.LEAGUE_LOVE:
                    // Sum of both conference mastery lists, so 3 western and 2 eastern entries
                    // give 5.
                    return SaveManager.saveData.m_aiWesternConferenceMastery.Count + SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aiEasternConferenceMastery.Count;

                case AchievementType.INSIDE_MAN:
                    return SaveManager.saveData.m_iScored2Points;
               
                case AchievementType.NIGHT_NIGHT:
                    return SaveManager.saveData.m_iScored3Points;

                case AchievementType.POSTERIZE:
                    return SaveManager.saveData.m_iDunks;

                case AchievementType.MAKE_IT_RAIN:
                    return SaveManager.saveData.m_iScore;

                case AchievementType.CLUTCH:
                    return SaveManager.saveData.m_i_BuzzBeaters;

                case AchievementType.DROPPING_DIMES:
                    return SaveManager.saveData.m_iPasses;

                case AchievementType.LOB_CITY:
                    return SaveManager.saveData.m_iAlleyOop;

                case AchievementType.NOT_IN_MY_HOUSE:
                    return SaveManager.saveData.m_iBlocks;

                case AchievementType.FAKE:
                    return SaveManager.saveData.m_iFakeShots;

                case AchievementType.CRASH_THE_BOARDS:
                    return SaveManager.saveData.m_iRebounds;

                case AchievementType.MADE_IT_TO_THE_LEAGUE:
                    // Counts the two practice flags, so the result is 0, 1 or 2.
                    return (SaveManager.saveData.m_bPraticeProCompleted ? 1 : 0) +
                           (SaveManager.saveData.m_bPracticeCompleted ? 1 : 0);

                case AchievementType.COURT_ENTHUSIAST:
                    return SaveManager.saveData.m_iMatchesPlayed;

                case AchievementType.BEAST_OF_THE_EAST:
                    return SaveManager.saveData.m_iEastSeasonsRegularFirstRank;

                case AchievementType.BEST_IN_THE_WEST:
                    return SaveManager.saveData.m_iWestSeasonsRegularFirstRank;

                case AchievementType.CHAMPIONSHIP_RING:
                    return SaveManager.saveData.m_iSeasonsWon;

                case AchievementType.PLAYERS_ONLY:
                    return SaveManager.saveData.m_iPlayOffsWon;

                case AchievementType.CLEAN_SWEEP:
                    return SaveManager.saveData.m_iBestOf7PlayOffsWon;

                default:
                    // Types without a counter report 1 when completed and 0 otherwise, which
                    // matches a requirement of 1.
                    return isCompleted() ? 1 : 0;
            }
        }

        public bool hasProgress()
        {
            // A requirement of 0 or 1 means the achievement is a plain done or not-done flag.
            return m_requirement > 1;
        }

        public string getName()
        {
            // D2 pads the id to two digits, so id 7 reads the key achievement07_title from the
            // achievements_awards table.
            return Localization.getTranslation("achievements_awards", "achievement" + m_id.ToString("D2") + "_title", false, false);
        }

        public string getDescription()
        {
            return Localization.getTranslation("achievements_awards", "achievement" + m_id.ToString("D2") + "_desc", false, false);
        }
    }
}
