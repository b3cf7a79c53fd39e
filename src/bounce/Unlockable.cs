/*
 * Serializable description of one reward: how it is earned (team wins, an event prize, an
 * achievement or random), which item it grants and how it is displayed. Its localized name and
 * how-to text are built from these fields. m_bUnlocked is filled at runtime rather than saved.
 */
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class Unlockable
    {
        public bool m_bEnabled;
        
        public string m_sID;
        public string m_sPrizeId = "";
        public eUnlockType m_eUnlockType;

        public int m_iTeamId;
        public int m_iNumWin;
        public int m_iAchievementId;

        public Sprite m_oIcon;
        public GameObject m_oGameObject;
        public eUnlockedItem m_eItem;
        [System.NonSerialized]
        public bool m_bUnlocked;
        [SerializeField]
        private string m_sName;

        /// <summary>
        /// True shows m_oIcon as a sprite; false has UnlockablesManager instantiate m_oGameObject
        /// instead.
        /// </summary>
        public bool m_bIcoOrObj = true;


        public string getName()
        {
            return Localization.getTranslation("unlockables", m_sName);
        }

        public string getHowTo()
        {
            string sResult;
            switch (m_eUnlockType)
            {
                case eUnlockType.TEAM_WIN:

                    // Sets the TEAM_NAME localization variable before building the text, although
                    // the strings below also append the team name directly.
                    Localization.setGlobalVariable("TEAM_NAME", SceneSingleton<BasketTeamManager>.Instance.getTeam(m_iTeamId).DisplayName);

                    // m_iNumWin values 1 to 4 each pick their own description key; any other count
                    // logs a warning and falls back to the random-unlock text.
                    if (m_iNumWin == 1)
                        return Localization.getTranslation("achievements_awards", "unlock_mascot_desc") + " " + SceneSingleton<BasketTeamManager>.Instance.getTeam(m_iTeamId).DisplayName;
                    else if (m_iNumWin == 2)
                        return Localization.getTranslation("achievements_awards", "unlock_balls_desc") + " " + SceneSingleton<BasketTeamManager>.Instance.getTeam(m_iTeamId).DisplayName;
                    else if (m_iNumWin == 3)
                        return Localization.getTranslation("achievements_awards", "unlock_logos_desc") + " " + SceneSingleton<BasketTeamManager>.Instance.getTeam(m_iTeamId).DisplayName;
                    else if (m_iNumWin == 4)
                        return Localization.getTranslation("achievements_awards", "unlock_jersey_desc") + " " + SceneSingleton<BasketTeamManager>.Instance.getTeam(m_iTeamId).DisplayName;


                    Debug.LogWarning("Reward howto not found: " + m_sID);

                    sResult = Localization.getTranslation("unlockables", "unlockable_type_random");

                    return sResult;
                case eUnlockType.EVENT:

                    // Event rewards show the name of the progress prize they are tied to.
                    sResult = SceneSingleton<ProgressManager>.Instance.getPrizeName(m_sPrizeId);

                    return sResult;
                case eUnlockType.ACHIEVEMENT:
                    // Looks up the achievement whose ID equals m_iAchievementId and returns its
                    // description.
                    Achievement oAchievement = StateMachineSingleton<AchievementsManager>.Instance.m_achievements.Find(o => o.m_id == m_iAchievementId);

                    return oAchievement.getDescription();
                default:
                    sResult = Localization.getTranslation("unlockables", "unlockable_type_random");

                    return sResult;
            }
        }

        public Sprite getIcon()
        {
            return m_oIcon;
        }
    }
}
