using System;

namespace bounce
{
    /// <summary>
    /// The settings of the next match: teams, who plays them, and the rules picked in the menus.
    /// The copy kept in the save (SaveData.m_oMatchSettings) holds only ids and control modes, so
    /// the teams themselves are not serialized.
    /// </summary>
    [Serializable]
    public class BasketMatchSettings
    {
        // ================================================================ //
        // TYPES
        // ================================================================ //

        /// <summary>
        /// Only Preset_1 is named; 0, the default, is the other preset.
        /// </summary>
        public enum eControlMode
        {
            Preset_1 = 1,
        }

        /// <summary>
        /// Ball type by index in the ball selector; no value is named.
        /// </summary>
        public enum eBallType
        {
        }

        /// <summary>
        /// One human on a team; a value type, so default(PlayerInput) is a ready entry.
        /// </summary>
        [Serializable]
        public struct PlayerInput
        {
            public int m_iPlayerId;
            public eControlMode m_iControlMode;
            public bool m_bSprintToggle;
        }

        // ================================================================ //
        // CHOICES
        // ================================================================ //

        public static int[] m_aiPeriodLengthInSeconds = new int[] { 60, 90, 120, 180, 240, 300 };
        public static int[] m_aiPossessionTimeInSeconds = new int[] { 8, 10, 12, 14, 16, 20, 24 };

        public static int getTimeInSeconds(int _iIndex)
        {
            return m_aiPeriodLengthInSeconds[_iIndex];
        }

        public static int getPossessionTime(int _iIndex)
        {
            return m_aiPossessionTimeInSeconds[_iIndex];
        }

        // ================================================================ //
        // SETTINGS
        // ================================================================ //

        [NonSerialized] public BasketTeam m_oTeam0;
        [NonSerialized] public BasketTeam m_oTeam1;
        public int m_iVsTeamId0;
        public int m_iVsTeamId1;
        public bool m_bUseAwayColorsTeam0;
        public bool m_bUseAwayColorsTeam1;

        public PlayerInput[] m_aoPlayerInputsForTeam0 = new PlayerInput[0];
        public PlayerInput[] m_aoPlayerInputsForTeam1 = new PlayerInput[0];
        /// <summary>
        /// Control mode by player id, as last picked in PickTeamUI.
        /// </summary>
        public int[] m_aiControlMode = new int[0];

        public int m_iDifficulty;
        public int m_iPeriodLengthInSeconds = 90;
        public int m_iMaxPossessionInSeconds = 12;
        public int m_iPeriodLengthInSecondsPlayoffs = 90;
        public int m_iMaxPossessionInSecondsPlayoffs = 12;
        public int m_iBallType;
        public int m_iBestOf = 5;

        /// <summary>
        /// 0 gives m_oTeam0, any other index m_oTeam1.
        /// </summary>
        public BasketTeam getTeam(int _iTeamIndex)
        {
            return _iTeamIndex == 0 ? m_oTeam0 : m_oTeam1;
        }
    }
}
