/*
 * Maps queued season notification types to designer-set notification assets.
 * SetNewSeasonNotificationQueue replaces the whole queue, and each TryShowNotification call drains
 * one entry: it finds the matching asset, removes the type from the season's pending list, fills
 * the pop-up and fires a narration event.
 */
using UnityEngine;
using System.Collections.Generic;

namespace bounce
{
    [CreateAssetMenu(fileName = "SeasonNotificationManager", menuName = "ScriptableObjects/SeasonNotificationManager", order = 0)]
    public class SeasonNotificationManager : ScriptableObject
    {
        [SerializeField] private List<SeasonNotification> m_onSeasonNotifications = new List<SeasonNotification>();
        private Queue<eSeasonNotificationType> m_oSeasonNotificationQueue = new Queue<eSeasonNotificationType>();

        public void SetNewSeasonNotificationQueue(List<eSeasonNotificationType> oSeasonNotificationQueue)
        {
            // Cleared first so entries from an earlier queue never mix with the new order.
            m_oSeasonNotificationQueue.Clear();
            oSeasonNotificationQueue.ForEach(notification => m_oSeasonNotificationQueue.Enqueue(notification));
        }
        
        
        /// <summary>
        /// Returns false when the queue is empty or when no asset matches the dequeued type. In
        /// both cases the type is already consumed, so it is not retried.
        /// </summary>
        public bool TryShowNotification(SeasonNotificationPopUp oNotificationPopUp)
        {
            if (!m_oSeasonNotificationQueue.TryDequeue(out eSeasonNotificationType sNextSeasonNotificationType))
            {
                return false;
            }
        
            SeasonNotification sNextSeasonNotification = m_onSeasonNotifications.Find(notification => notification.SeasonNotificationType == sNextSeasonNotificationType);

            // Removes only the first pending entry of this type, and does so before the null
            // check. The type must be in the pending list, because IndexOf returns -1 otherwise
            // and RemoveAt then throws.
            int l_iIndex = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oPendingSeasonNotificationTypes.IndexOf(sNextSeasonNotificationType);
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oPendingSeasonNotificationTypes.RemoveAt(l_iIndex);

            if (sNextSeasonNotification == null)
            {
                return false;
            }
        
            oNotificationPopUp.SetUp(sNextSeasonNotification);
        
            SignalBus.AbstractFire(new SeasonNarrationEvent(eSeasonGamesType.Empty,
                sNextSeasonNotificationType), true);
            
            return true;
        }
    }
}
