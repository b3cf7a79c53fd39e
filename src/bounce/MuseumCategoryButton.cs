/*
 * A museum category tab. It lights its "to be seen" markers when any unlockable of its category is
 * still in the to-be-seen list, and it plays the select or deselect events when its selection
 * changes.
 */
using UnityEngine;
using UnityEngine.Rendering;
using RTLTMPro;

namespace bounce
{
    public class MuseumCategoryButton : MonoBehaviour
    {
		public GameObject m_oToBeSeenUnSelected;
		public GameObject m_oToBeSeenSelected;
        public eUnlockedItem m_oCategory;
        public GameObject m_oOnSelect;
        public GameObject m_oOnDeselect;
		public RTLTextMeshPro m_oText;

		public void checkToBeSeen(ObservableList<string> _aoToBeSeen)
		{
			bool bAnyContains = false;
			var aoUnlocks = StateMachineSingleton<UnlockablesManager>.Instance.getUnlockables(m_oCategory);

			foreach(Unlockable oUnlock in aoUnlocks)
			{
				// The search stops at the first unseen unlock, since one is enough to show the
				// markers.
				if(_aoToBeSeen.Contains(oUnlock.m_sID))
				{
					Debug.Log("Found " + oUnlock.m_sID);
					bAnyContains = true;
					break;
				}
			}

			// Both markers follow the same flag, so the hint stays correct whether or not the tab
			// is selected.
			m_oToBeSeenUnSelected.SetActive(bAnyContains);
			m_oToBeSeenSelected.SetActive(bAnyContains);
		}

        public void setSelected(bool _bValue)
        {
            if(_bValue)
            {
                FENVERIXUtils.playEvents(m_oOnSelect);
            }
            else
            {
                FENVERIXUtils.playEvents(m_oOnDeselect);
            }
        }
    }
}
