/*
 * Steal behavior for AI players; its update only runs the base update.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerStealAI : PlayerBehavior
    {
        public override void update()
        {
            base.update();
        }
    }
}
