/*
 * A party modifier with no behaviour or state of its own: activate, update and deactivate only
 * call through to PartyModifier.
 */
namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class FreeEnergyDrinks : PartyModifier
    {
        //------------------------------------------------------------------------------------------------------------//
        // METHODS																									  //
        //------------------------------------------------------------------------------------------------------------//
        
        public override void activate()
        {
            base.activate();
        }

        public override void update()
        {
            // The base class's per-frame logic still runs on every tick while this modifier is
            // active.
            base.update();
        }

        public override void deactivate()
        {
            base.deactivate();
        }
    }
}
