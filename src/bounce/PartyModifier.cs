/*
 * Base behavior for party modes in which every hook leaves play unchanged by default: points pass
 * through, the bonus is 0, the probability is null, there is no attractor and no forced sprint. A
 * mode overrides only the hooks it alters. setupTeams walks every team in GameplayManager, and
 * setupTeam walks each player into setupPlayer, which modes override to attach or clear per-player
 * settings.
 */
using UnityEngine;

namespace bounce
{
    public class PartyModifier : Behavior
    {
        public virtual int calculatePoints(int _iPoints, PlayerEntity _oPlayer)
        {
            return _iPoints;
        }

        public virtual int getBonus(Vector3 _v3Position)
        {
            return 0;
        }

        public virtual void scored(PlayerEntity _oPlayer)
        {

        }

        public virtual void failed(PlayerEntity _oPlayer)
        {
  
        }

        public virtual void updateTeamAI(TeamEntity _oTeam)
        {

        }

        public virtual float? getProbability(TeamEntity _oTeam, AIDifficultyTeamState.eProbabilityIdentifier _eProbabilityIdentifier)
        {
            return null;
        }

        public virtual IAttractor getBestAttractor(PlayerEntity _oPlayer)
        {
            return null;
        }

        public virtual bool isForcedSprint(PlayerEntity _oPlayer)
        {
            return false;
        }

        protected void setupTeams(bool _bActivate)
        {
            foreach (TeamEntity oTeam in StateMachineSingleton<GameplayManager>.Instance.m_aoTeams)
                setupTeam(oTeam, _bActivate);
        }

        protected virtual void setupTeam(TeamEntity _oTeam, bool _bActivate)
        {
            foreach (PlayerEntity oPlayer in _oTeam.m_aoPlayers)
                setupPlayer(oPlayer, _bActivate);
        }

        protected virtual void setupPlayer(PlayerEntity _oPlayer, bool _bActivate)
        {

        }
    }
}
