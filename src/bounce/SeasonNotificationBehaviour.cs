/*
 * When this behaviour activates, it passes the pending notification types of the season tournament
 * being played to the notification manager as its new queue.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace bounce {
    public class SeasonNotificationBehaviour : Behavior {

        [SerializeField]
        private SeasonNotificationManager m_oNotificationManager;

        /// <summary>
        /// This is read through the singleton on each access, so activate picks up whichever
        /// tournament is current at that moment.
        /// </summary>
        private SeasonTournament m_oPlayingSeasonTournament => SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament;

        public override void activate() {
            base.activate();
            m_oNotificationManager.SetNewSeasonNotificationQueue(m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes);
        }
    }
}
