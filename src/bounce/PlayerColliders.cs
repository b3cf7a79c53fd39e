/*
 * Keeps a list of collider parts that are reparented under matching transforms of a visual
 * hierarchy and then switched on or off, either all together or by side. setupColliders has to run
 * once the visual exists. After that, both activation methods set every part's GameObject and
 * record the outcome in m_bCollidersActive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
	public class PlayerColliders : MonoBehaviour
	{
		public List<PlayerColliderPart> m_aoPlayerColliders = new List<PlayerColliderPart>();
		[System.NonSerialized] public bool m_bCollidersActive;

		//--------------------------------------------------------------------------------------------
		public void setupColliders(Transform m_oVisual)
		{
			// add parent
			List<Transform> aoVisualChildren = m_oVisual.GetComponentsInChildren<Transform>().ToList();
			for (int i = 0; i < m_aoPlayerColliders.Count; i++)
			{
				PlayerColliderPart oPart = m_aoPlayerColliders[i];
				if (!oPart.m_sParentName.isNullOrEmpty())
				{
					// The search also covers m_oVisual itself. First throws if no transform has
					// the part's name, and when several transforms share the name, the earliest in
					// hierarchy order wins.
					oPart.m_oCollider.setParent(aoVisualChildren.Where(oParent => oParent.name.Equals(oPart.m_sParentName)).First());
				}
			}
		}

		//--------------------------------------------------------------------------------------------
		public void setSideCollidersActive(ePlayerColliderPartSide _eSide)
		{
			m_bCollidersActive = true;
			for (int i = 0; i < m_aoPlayerColliders.Count; i++)
			{
				// A part is enabled only when its m_eSide contains the requested side and is
				// disabled otherwise. m_bCollidersActive is set true even if no part matches.
				m_aoPlayerColliders[i].m_oCollider.gameObject.SetActive(m_aoPlayerColliders[i].m_eSide.contains(_eSide));
			}
		}

		//--------------------------------------------------------------------------------------------
		public void setCollidersActive(bool _bValue)
		{
			m_bCollidersActive = _bValue;
			for (int i = 0; i < m_aoPlayerColliders.Count; i++)
			{
				m_aoPlayerColliders[i].m_oCollider.gameObject.SetActive(_bValue);
			}
		}
	}
}
