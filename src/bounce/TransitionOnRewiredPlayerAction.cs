/*
 * Fires a state transition from this player's Rewired input for one named action. It fires when
 * GetAction, GetActionDown or WasActionPressed within a time window report the action, and each
 * check is enabled by its own field.
 */
using UnityEngine;
using Rewired;

namespace bounce {
    public class TransitionOnRewiredPlayerAction : PlayerTransition {
        public bool m_bOnJustPressed = true;
        public string m_sAction;
        public bool m_bOnPressed;
        /// <summary>
        /// A value of 0 turns the time-window check off.
        /// </summary>
        public float m_fTimeWindow = 0;

        //--------------------------------------------------------------------
        public override bool update() {
            int iPlayerId = m_oPlayer.m_iPlayerId;
            // The checks short-circuit, so later input queries run only when earlier ones fail.
            bool bResult = (m_bOnPressed && SceneSingleton<RewiredManager>.Instance.GetAction(iPlayerId, m_sAction)) ||
                           (m_bOnJustPressed && SceneSingleton<RewiredManager>.Instance.GetActionDown(iPlayerId, m_sAction)) ||
                           (m_fTimeWindow > 0 && SceneSingleton<RewiredManager>.Instance.WasActionPressed(iPlayerId, m_sAction, m_fTimeWindow));
            if ( bResult ) {
                // Records on the player which action fired.
                m_oPlayer.m_sLastActionPressed = m_sAction;
            }
            return bResult;
        }
    }
}
