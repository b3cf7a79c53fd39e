/*
 * Turns the popup on and copies the description of the given season notification into its
 * description text field.
 */
using bounce;
using UnityEngine;
using RTLTMPro;
using UnityEngine.UI;

namespace bounce {
    public class SeasonNotificationPopUp : MonoBehaviour {

        [SerializeField]
        private RTLTextMeshPro m_oNotificationTitle;
        [SerializeField]
        private RTLTextMeshPro m_oNotificationDescription;

        public void SetUp(SeasonNotification oSeasonNotification) {
            gameObject.SetActive(true);

            m_oNotificationDescription.text = oSeasonNotification.NotificationDescription;
        }

    }
}
