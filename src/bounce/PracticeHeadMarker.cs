/*
 * Puts the practice head marker on one chosen player while the step is active. The marker gets the
 * player's x and z once on activate and is not moved in update; deactivate hides it and passes a
 * zero position.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeHeadMarker : PracticeBehavior
    {
        [SerializeField, Range(0, 1)] int m_iTeamIndex;
        [SerializeField, Range(0, 2)] int m_iPlayerIndex;

        private PlayerEntity m_oPlayerToMark;

        public override void activate()
        {
            base.activate();

            // The team index (0–1) and player index (0–2) pick the player from GameplayManager's
            // teams.
            m_oPlayerToMark = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_iTeamIndex].m_aoPlayers[m_iPlayerIndex];

            SceneSingleton<InGameUI>.Instance.ShowPracticePlayerHeadMarker(true, new Vector2(m_oPlayerToMark.transform.position.x, m_oPlayerToMark.transform.position.z));
        }

        public override void update()
        {
            base.update();
        }

        public override void deactivate()
        {
            base.deactivate();

            SceneSingleton<InGameUI>.Instance.ShowPracticePlayerHeadMarker(false, Vector2.zero);
        }
    }
}
