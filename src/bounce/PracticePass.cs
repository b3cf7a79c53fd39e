/*
 * Waits for a pass between two chosen players and advances once the receiver is in the
 * move-with-ball state. PracticeManager allows multi-pass for as long as the step runs.
 */
using UnityEngine;

namespace bounce
{
    public class PracticePass : PracticeBehavior
    {
        /// <summary>
        /// Each pair is (team index, player index) into GameplayManager's teams.
        /// </summary>
        [SerializeField] Pair<int, int> m_oPassingPlayerIndex;
        [SerializeField] Pair<int, int> m_oRecivingPlayerIndex;

        PlayerEntity m_oPassingPlayer;
        PlayerEntity m_oRecivingPlayer;

        eMechanics m_eSavedMechanics;

        public override void activate()
        {
            base.activate();
            StateMachineSingleton<PracticeManager>.Instance.m_bAllowMultiPass = true;


            m_oPassingPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_oPassingPlayerIndex.First].m_aoPlayers[m_oPassingPlayerIndex.Second];
            m_oRecivingPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_oRecivingPlayerIndex.First].m_aoPlayers[m_oRecivingPlayerIndex.Second];

            m_eSavedMechanics = m_oPassingPlayer.PlayerMechanics;
        }

        public override void update()
        {
            base.update();
            // Checked every frame, so if the receiver is already in that state at activation, the
            // step advances on the first update.
            if (m_oRecivingPlayer.isInMoveBall())
            {
                next();
            }
        }

        public override void deactivate()
        {
            base.deactivate();
            StateMachineSingleton<PracticeManager>.Instance.m_bAllowMultiPass = false;
        }
    }
}
