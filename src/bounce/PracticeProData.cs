using System;

namespace bounce
{
    /// <summary>
    /// The counters of the pro practice's challenges; each Add reports whether its goal is reached.
    /// </summary>
    [Serializable]
    public class PracticeProData
    {
        public int m_iAlleyOopsGoal = 3;
        public int m_iSmackedDunksGoal = 3;
        [NonSerialized] public int m_iAlleyOops;
        [NonSerialized] public int m_iSmackedDunks;

        public bool AddAlleyOopsToBeDone()
        {
            return ++m_iAlleyOops >= m_iAlleyOopsGoal;
        }

        public bool AddDunkSmackedDunk()
        {
            return ++m_iSmackedDunks >= m_iSmackedDunksGoal;
        }
    }
}
