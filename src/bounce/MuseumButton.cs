/*
 * A museum grid button bound to one Unlockable. It shows a "to be seen" marker while the unlock's
 * id is in the shared to-be-seen list. When its star fades, it reports back to MuseumBehavior,
 * which then calls seeUnlock to remove the id and refresh the marker. It also owns at most one
 * instantiated preview prefab, which is replaced or destroyed on request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using bounce;
using RTLTMPro;

namespace bounce {
	public class MuseumButton : MonoBehaviour
	{
		[SerializeField] private MuseumBehavior m_oMuseumBehavior;
		public Image m_oToBeSeenImage;
		public RTLTextMeshPro m_oText;
		public Image m_oImageLock;
		public Image m_oImageCompleted;
		public Image m_oImageTrailsCompleted;
		public GameObject m_oBall;

		/// <summary>
		/// Must be set through setUnlock before seeUnlock or checkToBeSeen runs, since both read
		/// its id.
		/// </summary>
		[System.NonSerialized] private Unlockable m_oUnlock;
		private GameObject m_oPrefab;

		public void cleanPrefab()
		{
			if(m_oPrefab != null)
			{
				Destroy(m_oPrefab);
				m_oPrefab = null;	
			}
		}

		public void onStarFaded()
		{
			m_oMuseumBehavior.seeUnlockOnStarFaded(this);
		}

		public void seeUnlock(ObservableList<string> _aoToBeSeen)
		{
			if(_aoToBeSeen.Contains(m_oUnlock.m_sID))
			{
				_aoToBeSeen.Remove(m_oUnlock.m_sID);
			}

			checkToBeSeen(_aoToBeSeen, true);
		}

		public void checkToBeSeen(ObservableList<string> _aoToBeSeen, bool _bHovering = false)
		{
			bool bIsOn = _aoToBeSeen.Contains(m_oUnlock.m_sID);
			m_oToBeSeenImage.gameObject.SetActive(bIsOn);
			
			// Resets any scale left from earlier animation, so the marker shows at its normal
			// size.
			m_oToBeSeenImage.rectTransform.localScale = Vector3.one;
		}

		public void setUnlock(Unlockable _oUnlock)
		{
			m_oUnlock = _oUnlock;
		}

		public void addPrefab(GameObject _oPrefab, string sChildName = "")
		{
			// Destroys the previous preview first, so the button never holds more than one. The
			// new prefab is parented under the child found by sChildName.
			if(m_oPrefab != null)
			{
				Destroy(m_oPrefab);
				m_oPrefab = null;
			}
			m_oPrefab = Instantiate(_oPrefab, gameObject.transform.Find(sChildName));
		}
	}
}
