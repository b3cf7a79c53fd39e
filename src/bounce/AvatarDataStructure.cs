/*
 * Resource describes one selectable avatar asset: its object, flags, platform and gender tags, and
 * an unlock key. DependantResource holds a list of these. getResources returns only the assets
 * that are active and pass GameUtils.checkUnlock, and getCount rebuilds that filtered list on
 * every call.
 */
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	[Serializable]
	public class Resource
	{
		public UnityEngine.Object m_oResource = null;
        public bool m_bSpecial = false;
		public bool m_bThumbnail = false;
        public bool m_bActive = true;
        public ePlatform m_ePlatformFilter;
        public eGender m_eGender;
        public string m_sUnlockable = "";

        // Hats only
        public UnityEngine.Object m_oThumbnail = null;

		//------------------------------------------------------------------------//
		// METHODS															      //
		//------------------------------------------------------------------------//
        public List<string> getAllUnlockablesIDs()
        {
            // Returns every unlockable ID known to the manager, not anything tied to this entry's
            // m_sUnlockable.
            return StateMachineSingleton<UnlockablesManager>.Instance.getAllUnlockablesIDs();
        }
    }

    //------------------------------------------------------------------------//
	/** Useful to have nested arrays */
    [Serializable]
    public class DependantResource
    {
        public List<UnityEngine.Object> getResources()
        {
            List<UnityEngine.Object> resourcesList = new List<UnityEngine.Object>();
            for(int i = 0;i < m_aoResources.Count;i++)
            {
                // Because of short-circuiting, the unlock check runs only for active entries.
                if(m_aoResources[i].m_bActive && GameUtils.checkUnlock(m_aoResources[i].m_sUnlockable))
                {
                    // Only the asset object is kept, so callers lose the flags and the index
                    // within m_aoResources.
                    resourcesList.Add(m_aoResources[i].m_oResource);
                }
            }

            return resourcesList;
        }

		// Key value is no longer used
        public String m_keyValue = "";
        /// <summary>
        /// Entries keep their inspector order. getResources preserves that order, minus any skipped
        /// entries.
        /// </summary>
        public List<Resource> m_aoResources = new List<Resource>();

		//------------------------------------------------------------------------//
		// METHODS															      //
		//------------------------------------------------------------------------//
		public int getCount() { return getResources().Count; }
	}
}
