using System.Linq;
using UnityEngine;

namespace bounce
{
    // Contains useful info while in-game.
    public class AIHelper : MonoBehaviour
    {
        // 2D positions nearest to farthest from the player
        [System.NonSerialized] public PlayerEntity[] m_aoNearest;
        // 2D positions nearest to farthest from the goal
        [System.NonSerialized] public PlayerEntity[] m_aoGoal;
        private PlayerEntity m_oPlayer;

        /// <summary>
        /// Call before the update methods, which use m_oPlayer.
        /// </summary>
        public void initialize()
        {
            m_oPlayer = GetComponentInParent<PlayerEntity>();
        }

        public void updateNearbyPlayerList()
        {
            m_aoNearest = m_oPlayer.m_oMyTeam.getPlayersSortedBy(eSortPlayers.ByDistance, m_oPlayer.m_vPosXZ);
        }

        public void updateGoalPlayerList()
        {
            // The goal is the rival team's board, the one this team attacks.
            Vector2 goalXZ = m_oPlayer.m_oMyTeam.getRivalTeam().getBoardPosition().toVector2xz();
            m_aoGoal = m_oPlayer.m_oMyTeam.getPlayersSortedBy(eSortPlayers.ByDistance, goalXZ);
        }
    }

}
