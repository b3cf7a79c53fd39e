/*
 * Notifies the player through bodyHit whenever a ball's collider enters this trigger.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerColliderCallback : PlayerBehavior
    {
        private void OnTriggerEnter(Collider _oOther)
        {
            if (_oOther.GetComponentInParent<BallEntity>())
                m_oPlayer.bodyHit();
        }
    }
}
