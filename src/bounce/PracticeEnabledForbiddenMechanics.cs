/*
 * Practice step that calls allowMechanics with no arguments on the player picked by team index and
 * player index. It does not run the base activate.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeEnabledForbiddenMechanics : PracticeBehavior
    {
        [SerializeField]
        [Range(0, 1)]
        private int m_iTeamIndex;


        [SerializeField]
        [Range(0, 2)]
        private int m_iPlayerIndex;

        public override void activate()
        {
            StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_iTeamIndex].m_aoPlayers[m_iPlayerIndex].allowMechanics();
        }
    }


}
