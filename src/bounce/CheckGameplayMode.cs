/*
 * Each update picks the next state from the current gameplay: a practice session goes to the
 * fake-pause state or the plain practice state, depending on the practice manager's flag, and
 * anything else goes to the match state.
 */
using UnityEngine;

namespace bounce
{
    public class CheckGameplayMode : Behavior
    {
        [SerializeField] State m_oStateMatch;
        [SerializeField] State m_oStatePractice;
        [SerializeField] State m_oStatePracticeFakePause;

        public override void update()
        {
            base.update();

            if (SceneSingleton<GameCommon>.Instance.isPractice())
            {
                if (StateMachineSingleton<PracticeManager>.Instance.IsInFakePause)
                {
                    m_oStatePracticeFakePause.changeToMe();
                }
                else
                {
                    m_oStatePractice.changeToMe();
                }
            }
            else
            {
                m_oStateMatch.changeToMe();
            }

        }
    }
}
