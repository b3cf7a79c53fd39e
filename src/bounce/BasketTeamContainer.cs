/*
 * Holds one BasketTeam as a ScriptableObject asset, created from the editor's asset menu.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/BasketTeam",
        order = 0)]
    public class BasketTeamContainer : ScriptableObject
    {
        public BasketTeam m_oTeam;
    }
}
