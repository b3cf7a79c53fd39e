using System.Collections.Generic;
using System.Linq;

namespace bounce
{
    /// <summary>
    /// Picks the end of match awards from the match stats of the human players.
    /// </summary>
    public class AwardsManager : SceneSingleton<AwardsManager>
    {
        public List<Award> m_aoAwards = new List<Award>();

        /// <summary>
        /// Null when no award rewards the stat.
        /// </summary>
        public Award getAward(eAwardStat _eStat)
        {
            return m_aoAwards.Find(o => o.m_eStat == _eStat);
        }

        /// <summary>
        /// A stat with no award scores 0, so it is never given.
        /// </summary>
        public float getAwardScore(eAwardStat _eStat, float _fValue)
        {
            Award oAward = getAward(_eStat);
            return oAward != null ? _fValue * oAward.m_fScorePerUnit : 0;
        }

        /// <summary>
        /// Every stat of each human player, best score first, and each taken when neither its
        /// player nor its award has been given yet: at most one award per player and one player
        /// per award. Equal scores keep team and input order.
        /// </summary>
        public List<Pair<PlayerEntity, PlayerMatchStat>> calculateAwards()
        {
            List<Pair<PlayerEntity, PlayerMatchStat>> aoCandidates = new List<Pair<PlayerEntity, PlayerMatchStat>>();

            foreach (TeamEntity oTeam in StateMachineSingleton<GameplayManager>.Instance.m_aoTeams)
            {
                foreach (TeamEntity.PlayerInputData oInput in oTeam.m_aoPlayerInputData)
                {
                    if (oInput.m_oPlayer == null) continue;

                    foreach (PlayerMatchStat oStat in oInput.m_oMatchStats.getStats())
                    {
                        if (oStat.getScore() > 0) aoCandidates.Add(new Pair<PlayerEntity, PlayerMatchStat>(oInput.m_oPlayer, oStat));
                    }
                }
            }

            List<Pair<PlayerEntity, PlayerMatchStat>> aoAwards = new List<Pair<PlayerEntity, PlayerMatchStat>>();

            foreach (Pair<PlayerEntity, PlayerMatchStat> oCandidate in aoCandidates.OrderByDescending(o => o.Second.getScore()))
            {
                if (!aoAwards.Exists(o => o.First == oCandidate.First || o.Second.m_eStat == oCandidate.Second.m_eStat))
                {
                    aoAwards.Add(oCandidate);
                }
            }

            return aoAwards;
        }
    }
}
