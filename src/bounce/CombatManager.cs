namespace bounce
{
    /// <summary>
    /// Marks the players whose bodies touch a rival's; a player in contact moves at his contact
    /// speed (PlayerStats.getSpeed). Players that don't allow combat are never in contact.
    /// </summary>
    public class CombatManager : SceneSingleton<CombatManager>
    {
        public void initialize()
        {
            foreach (PlayerEntity oPlayer in StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers) oPlayer.m_bInContact = false;
        }

        public void update()
        {
            var aoPlayers = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers;
            foreach (PlayerEntity oPlayer in aoPlayers)
            {
                oPlayer.m_bInContact = false;
                if (!oPlayer.m_bAllowCombat || !oPlayer.gameObject.activeSelf) continue;
                foreach (PlayerEntity oRival in aoPlayers)
                {
                    if (!oRival.m_bAllowCombat || !oRival.gameObject.activeSelf || !oPlayer.isRival(oRival)) continue;
                    // The contact radius is two player radii, so half of each sums to the touch
                    // distance.
                    float fTouch = (oPlayer.m_oStats.m_fContactRadius + oRival.m_oStats.m_fContactRadius) * 0.5f;
                    if (Utils.sqrDistance(oPlayer.m_vPosXZ, oRival.m_vPosXZ) < fTouch * fTouch)
                    {
                        oPlayer.m_bInContact = true;
                        break;
                    }
                }
            }
        }

        public void ClearNonCombatPlayers()
        {
            foreach (PlayerEntity oPlayer in StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers)
            {
                if (!oPlayer.m_bAllowCombat) oPlayer.m_bInContact = false;
            }
        }
    }
}
