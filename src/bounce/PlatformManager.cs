// Stands in for the platform service of the one platform GameUtils.getCurrentPlatform names
// (STEAM): no store or achievement service is reached; unlocks are only recorded here.
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class PlatformManager
    {
        public static PlatformManager Current { get; } = new PlatformManager();

        /// <summary>
        /// Local players at once; PickTeamUI lets a side fill up to MaxPlayers - 1 of them.
        /// </summary>
        public int MaxPlayers
        {
            get { return 4; }
        }

        private HashSet<int> m_aiUnlockedChallenges = new HashSet<int>();

        public void Initialize()
        {
            Debug.Log("Platform " + GameUtils.getCurrentPlatform() + ": stand-in, no platform service");
        }

        /// <summary>
        /// Achievement.complete calls this on every completion; each id is recorded and logged
        /// once.
        /// </summary>
        public void UnlockChallenge(Achievement _oAchievement)
        {
            if (m_aiUnlockedChallenges.Add(_oAchievement.m_id))
            {
                Debug.Log("Platform challenge unlocked (recorded locally): " + _oAchievement.m_id);
            }
        }
    }
}
