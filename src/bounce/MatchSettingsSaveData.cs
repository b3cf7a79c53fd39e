/*
 * Serializable form of match options, which returnAsSettings turns into a new BasketMatchSettings.
 */
using System;

namespace bounce
{

    [Serializable]
    public class MatchSettingsSaveData
    {
        public int m_iPeriodLengthInSeconds = 90;
        public int m_iMaxPossessionInSeconds = 12;
        public int m_oBestOf;
        public int m_iDifficulty;
        public int m_iBallType;

        /// <summary>
        /// Copies ball type, possession limit, period length and difficulty; m_oBestOf is not
        /// carried over, so the result keeps that class's own value.
        /// </summary>
        public BasketMatchSettings returnAsSettings()
        {
            BasketMatchSettings o = new BasketMatchSettings() { 
                m_iBallType = this.m_iBallType,
                m_iMaxPossessionInSeconds = this.m_iMaxPossessionInSeconds,
                m_iPeriodLengthInSeconds = this.m_iPeriodLengthInSeconds,
                m_iDifficulty = this.m_iDifficulty
            };

            return o;
        }
    }
}
