/*
 * Menu state behavior that, while active, hands pending achievement unlocks to UnlockablesManager
 * and moves to m_oCheck once the manager starts showing them.
 */
using UnityEngine;
using bounce;

namespace bounce
{
    public class CheckUnlockables : Behavior
    {
        [SerializeField]
        private GameObject m_oStartNotification = null;
        [SerializeField]
        private GameObject m_oStarNotificationHighlated = null;

        public State m_oCheck;

        public override void activate()
        {
            base.activate();

            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Continue);

            // Both notification objects are shown only while unseen unlocks remain in the save
            // data.
            m_oStartNotification.SetActive(SaveManager.saveData.m_aoUnlocksToBeSeen.Count != 0);
            m_oStarNotificationHighlated.SetActive(SaveManager.saveData.m_aoUnlocksToBeSeen.Count != 0);
        }

        public override void update()
        {
            base.update();

            // checkUnlockables returns true only when it queued achievement unlocks for display.
            if (StateMachineSingleton<UnlockablesManager>.Instance.checkUnlockables())
                m_oCheck.changeToMe();
        }
    }
}
