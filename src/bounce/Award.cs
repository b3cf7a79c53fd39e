namespace bounce
{
    /// <summary>
    /// The end of match award given for one match stat.
    /// </summary>
    [System.Serializable]
    public class Award
    {
        /// <summary>
        /// Number of the award's texts: 0 gives award01_title and award01_desc.
        /// </summary>
        public int m_iIndex;
        public eAwardStat m_eStat;
        /// <summary>
        /// Score of one unit of the stat, so that stats in different units (points, dunks,
        /// metres) can be ranked together.
        /// </summary>
        public float m_fScorePerUnit = 1;
        public string m_sAnimation;
        /// <summary>
        /// The awarded player holds a ball in the award pose.
        /// </summary>
        public bool m_bBall;
    }
}
