/*
 * Keeps one player's per-match award stats as a list of entries created on first use, each holding
 * a stat kind and a running float. The container forwards add, set and max updates to the matching
 * entry. sortStats orders the entries by the score AwardsManager gives each value, highest first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce {
    
    [System.Serializable]
    public class PlayerMatchStat {
        public eAwardStat m_eStat;
        public float m_fValue;

        //--------------------------------------------------------------------
        public PlayerMatchStat(eAwardStat _eStat) {
            m_eStat = _eStat;
        }

        //--------------------------------------------------------------------
        public void reset() {
            m_fValue = 0;
        }

        //--------------------------------------------------------------------
        public void addValue(float _fValue = 0) {
            // Defaults to adding 0 here, while the container's addValue defaults to 1, so a bare
            // container call counts one occurrence.
            setValue(m_fValue + _fValue);
        }

        //--------------------------------------------------------------------
        public void setValue(float _fValue) {
            m_fValue = _fValue;
        }

        //--------------------------------------------------------------------
        public void setMax(float _fValue) {
            // Keeps the larger value: setMax(3) then setMax(2) leaves 3.
            m_fValue = Mathf.Max(_fValue, m_fValue);
        }

        //--------------------------------------------------------------------
        public float getScore() {            
            return AwardsManager.Instance.getAwardScore(m_eStat, m_fValue);
        }
    }

    
    [System.Serializable]
    public class PlayerMatchStats {
        private List<PlayerMatchStat> m_aoMatchStats = new List<PlayerMatchStat>();

        //--------------------------------------------------------------------
        public PlayerMatchStat getStat(eAwardStat _eStat) {
            // Linear search; a missing stat is created at 0 and appended, so even reads such as
            // getStatValue add entries.
            PlayerMatchStat stat = m_aoMatchStats.Find((oStat) => oStat.m_eStat == _eStat);
            if( stat == null ) {
                stat = new PlayerMatchStat(_eStat);
                m_aoMatchStats.Add(stat);
            }
            return stat;
        }

        //--------------------------------------------------------------------
        public void addValue(eAwardStat _eStat, float _fValue = 1) {
            getStat(_eStat).addValue(_fValue);
        }

        //--------------------------------------------------------------------
        public void setValue(eAwardStat _eStat, float _fValue) {
            getStat(_eStat).setValue(_fValue);
        }

        //--------------------------------------------------------------------
        public void setMax(eAwardStat _eStat, float _fValue) {
            getStat(_eStat).setMax(_fValue);
        }

        //--------------------------------------------------------------------
        public void reset() {
            // Drops the entries rather than zeroing them; they come back at 0 on next access.
            m_aoMatchStats.Clear();
        }

        //--------------------------------------------------------------------
        public float getStatValue(eAwardStat _eStat) {
            return getStat(_eStat).m_fValue;
        }

        //--------------------------------------------------------------------
        public void sortStats() {
            // Comparing o2 to o1 sorts in descending order, and getScore is called again on every
            // comparison.
            m_aoMatchStats.Sort((o1, o2) => o2.getScore().CompareTo(o1.getScore()));
        }

        //--------------------------------------------------------------------
        public List<PlayerMatchStat> getStats() {
            // Returns the live list, so callers see later changes and can alter it.
            return m_aoMatchStats;
        }   
    }
}
