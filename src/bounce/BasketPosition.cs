/*
 * Party modifier whose activate, update and deactivate only forward to the PartyModifier base and
 * add no behaviour of their own.
 */
namespace bounce
{
    public class BasketPosition : PartyModifier
    {
        public override void activate()
        {
            base.activate();
        }

        public override void update()
        {
            base.update();
        }

        public override void deactivate()
        {
            base.deactivate();
        }
    }
}
