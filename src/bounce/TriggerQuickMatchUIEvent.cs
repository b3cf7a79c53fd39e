/*
 * Runs the base timed-event behaviour, then fires RESET_COMINGFROMSELECTSIDE_TEAMSELECTUI_QM
 * through the scene EventManager.
 */
namespace bounce
{
    public class TriggerQuickMatchUIEvent : TimedEvent
    {
        public override void play()
        {
            base.play();
            SceneSingleton<EventManager>.Instance.TriggerEvent("RESET_COMINGFROMSELECTSIDE_TEAMSELECTUI_QM");
        }
    }
}
