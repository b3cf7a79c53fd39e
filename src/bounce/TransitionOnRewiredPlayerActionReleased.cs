/*
 * Fires a state transition when GetAction reports this player's named action as not held (if
 * m_bOnReleased is set) or GetActionUp reports it (if m_bOnJustReleased is set). Unlike the press
 * version, it records nothing on the player.
 */
using UnityEngine;
using Rewired;

namespace bounce {
    public class TransitionOnRewiredPlayerActionReleased : PlayerTransition {
        public bool m_bOnJustReleased = true;
        public string m_sAction;
        public bool m_bOnReleased;

        //--------------------------------------------------------------------
        public override bool update() {
            int iPlayerId = m_oPlayer.m_iPlayerId;
            bool bResult = (m_bOnReleased && !SceneSingleton<RewiredManager>.Instance.GetAction(iPlayerId, m_sAction)) ||
                           (m_bOnJustReleased && SceneSingleton<RewiredManager>.Instance.GetActionUp(iPlayerId, m_sAction));
            return bResult;
        }
    }
}
