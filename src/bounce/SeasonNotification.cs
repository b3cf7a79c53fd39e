/*
 * Pairs a season notification type with a localization key, and looks up the description in the
 * menus_ui table on every read rather than caching it.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "SeasonNotification", menuName = "ScriptableObjects/SeasonNotification", order = 0)]
    public class SeasonNotification : ScriptableObject
    {
        public string NotificationDescription => Localization.getTranslation("menus_ui", m_sLocKey, false, false);
        public eSeasonNotificationType SeasonNotificationType => m_eSeasonNotificationType;

        [SerializeField] private string m_sLocKey;
        [SerializeField] private eSeasonNotificationType m_eSeasonNotificationType;
    }
}
