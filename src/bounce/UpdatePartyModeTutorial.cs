/*
 * State behavior that shows the current modifier's tutorial and starts the playing period once any
 * player presses submit or AcceptTutorial is called. Deactivation clears the avoid-change-player
 * flag set on activation, if it is still set, and hides the tutorial.
 */
namespace bounce
{
    public class UpdatePartyModeTutorial : Behavior
    {
        private bool m_bContinue = false;

        public override void activate()
        {
            base.activate();

            m_bContinue = false;

            StateMachineSingleton<GameplayManager>.Instance.setAvoidChangePlayer(true);
            SceneSingleton<PartyManager>.Instance.showTutorial();
        }

        public override void update()
        {
            base.update();

            if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UISubmit"))
                m_bContinue = true;

            // Once the flag is set it stays true, so startPlayingPeriod is called on every update
            // until the state is left.
            if (m_bContinue)
                StateMachineSingleton<GameplayManager>.Instance.startPlayingPeriod();
        }

        public void AcceptTutorial()
        {
            m_bContinue = true;
        }

        public override void deactivate()
        {
            base.deactivate();

            if (StateMachineSingleton<GameplayManager>.Instance.m_bAvoidChangePlayer)
                StateMachineSingleton<GameplayManager>.Instance.setAvoidChangePlayer(false);

            SceneSingleton<PartyManager>.Instance.hideTutorial();
        }
    }
}
