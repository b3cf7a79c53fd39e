/*
 * Serializable holder for one bracket's team IDs, with Bracket as a plain get/set wrapper around
 * m_iTeamsIDs.
 */
namespace bounce
{
    [System.Serializable]
    public class PlayOffsBracket
    {
        public int[] m_iTeamsIDs;

        public int[] Bracket
        {
            set { m_iTeamsIDs = value; }
            get
            {
                return m_iTeamsIDs;
            }
        }
    }
}
