/*
 * Holds the asset catalogue for each avatar control and turns saved asset names back into Unity
 * objects. AvatarResources rebuilds a map of control name to AvatarResource each time SaveManager
 * reports a finished load. On that load it links child controls to their parent control and fills
 * each control's current list with unlocked resources for this platform. When a parent control's
 * asset changes, updateChildControls passes the new value to every child, which then reads the
 * dependant list keyed by that value. Each child keeps the asset at the same index as before.
 * initialize must run before a load, and getResource depends on the map that onLoadDone builds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Object = UnityEngine.Object;

namespace bounce{
	/// <summary>
	/// Catalogue for one control. It uses one flat list (m_aoResources), or, when m_sParentControl
	/// is set, several lists keyed by the parent control's current asset name.
	/// </summary>
	[System.Serializable]
	public class AvatarResource
	{
		public string m_sAvatarControlName;
		public bool m_allowEmptyOption;
		public bool m_dependsOnGender;
		public bool m_bParent;//if true, means the control is parent of other controls (like face eyes, mouth, head etc, they only show overrided meshes, not textures), opposite of parent controls (texture controls, with no mesh related data, you either need the texture you have gender that)
		public Object m_oEmptyAsset; //asset to use when you want values to be empty
		public DependantResource[] m_dependantResources; //if m_bParent is true means we don't use m_aoResources but m_adependantResources instead

		public string m_sParentControl = "";
		[SerializeField] public List<Resource> m_aoResources = new List<Resource>();
		/// <summary>
		/// Rebuilt by each onLoadDone: cleared, then filled from getSpecialResources(). Flat
		/// controls with m_allowEmptyOption also get a blank entry at index 0.
		/// </summary>
		[NonSerialized] public List<Resource> m_aoCurrentResources = new List<Resource>();//current resources, depending on parent asset


		/// <summary>
		/// Names of the controls whose m_sParentControl names this control. Filled through
		/// addChildControl during onLoadDone, and null until initChildControls has run.
		/// </summary>
		private List<string> m_asChildControls;
		/// <summary>
		/// Maps DependantResource.m_keyValue to its list. If two entries share a key, the later one
		/// replaces the earlier.
		/// </summary>
		public Dictionary<string, List<Resource>> m_dDependantResourcesByParentValue;

		public List<string> getChildControls()
		{
			return m_asChildControls;
		}

		/// <summary>
		/// For a child control the count comes from the first dependant entry, whatever parent
		/// value is set. Otherwise it is the size of the current list.
		/// </summary>
		public int getResourceListCount()
		{
			if (!string.IsNullOrEmpty(m_sParentControl))
			{
				return m_dependantResources[0].getCount();
			}
			else
			{
				return m_aoCurrentResources.Count;
			}
		}

		/// <summary>
		/// Child controls filter the list keyed by m_sParentValue by unlock state, unless
		/// _bIgnoreUnlocks is set. They fall back to the first dictionary value when the key is
		/// null or missing, or when dontUseParentKey is set. Flat controls return the live list
		/// itself, not a copy: the full serialized list when _bIgnoreUnlocks is set, else the
		/// current list.
		/// </summary>
		public List<Resource> getResourceList(bool dontUseParentKey = false, bool _bIgnoreUnlocks = false)
		{
			if (!string.IsNullOrEmpty(m_sParentControl))
			{
				if (!dontUseParentKey && m_sParentValue != null && m_dDependantResourcesByParentValue.ContainsKey(m_sParentValue))
				{
					return m_dDependantResourcesByParentValue[m_sParentValue].Where(oRes => oRes.m_sUnlockable.checkUnlock() || _bIgnoreUnlocks).ToList();
				}
				else
				{
					return m_dDependantResourcesByParentValue.Values.First().Where(oRes => oRes.m_sUnlockable.checkUnlock() || _bIgnoreUnlocks).ToList();
				}
			}
			else
			{
				if (_bIgnoreUnlocks)
				{
					return m_aoResources;
				}
				else
				{
					return m_aoCurrentResources;
				}
			}
		}

		/// <summary>
		/// Returns the thumbnail of the first current resource that holds _oAsset and has
		/// m_bThumbnail set. Otherwise it returns the asset itself, so the caller always gets
		/// something it can display.
		/// </summary>
		public Object getThumbnail(Object _oAsset)
		{
			for (int i = 0; i < m_aoCurrentResources.Count; i++)
			{
				if (m_aoCurrentResources[i].m_oResource == _oAsset)
				{
					if (m_aoCurrentResources[i].m_bThumbnail)
					{
						return m_aoCurrentResources[i].m_oThumbnail;
					}
				}
			}

			return _oAsset;
		}

		/// <summary>
		/// Gender filter: ANY always passes, FEMALE passes only when _bFemale is true, MALE only
		/// when it is false. This branch comes first, so a control that depends on gender uses
		/// m_aoResources even if it also has a parent control. Unlocks are checked only when
		/// _bCheckUnlocks is set.
		/// </summary>
		public List<Resource> getResourceListGender(bool _bFemale, bool _bCheckUnlocks=false)
		{
			if (m_dependsOnGender)
			{
				List<Resource> aoResources = new List<Resource>();
				for (int i = 0; i < m_aoResources.Count; i++)
				{
					if(m_aoResources[i].m_eGender == eGender.ANY || (m_aoResources[i].m_eGender == eGender.FEMALE && _bFemale) || (m_aoResources[i].m_eGender == eGender.MALE && !_bFemale))
					{
						if (!_bCheckUnlocks || m_aoResources[i].m_sUnlockable.checkUnlock())
						{
							aoResources.Add(m_aoResources[i]);
						}
					}
				}

				return aoResources;
			}

			if (m_sParentControl.Length > 0)
			{

				if (m_dDependantResourcesByParentValue != null)
				{
					if (m_dDependantResourcesByParentValue.ContainsKey(m_sParentValue))
					{

						return m_dDependantResourcesByParentValue[m_sParentValue].Where(o => !_bCheckUnlocks || o.m_sUnlockable.checkUnlock()).ToList();
					}
				}

				// When no map entry matches the parent value, the first dependant list is used
				// instead.
				return m_dependantResources[0].m_aoResources.Where(o => !_bCheckUnlocks || o.m_sUnlockable.checkUnlock()).ToList();
			}
			else
			{
				return m_aoCurrentResources;
			}
		}

		/// <summary>
		/// Runs on every load but allocates the child list and the dictionary only the first time.
		/// Later loads keep both and add to them.
		/// </summary>
		public void initChildControls()
		{
			if (m_asChildControls == null)
			{
				m_asChildControls = new List<string>();
			}

			if (m_dDependantResourcesByParentValue == null)
			{
				m_dDependantResourcesByParentValue = new Dictionary<string, List<Resource>>();
				foreach (DependantResource oDependantResource in m_dependantResources)
				{
					m_dDependantResourcesByParentValue[oDependantResource.m_keyValue] = oDependantResource.m_aoResources;
				}
			}
		}

		public void addChildControl(string controlName)
		{
			m_asChildControls.Add(controlName);
		}


		/// <summary>
		/// Asset name currently chosen on the parent control, set by
		/// AvatarResources.updateParentAsset. It decides which dependant list getResourceList
		/// returns.
		/// </summary>
		private string m_sParentValue;
		public void setParentAsset(string parentAsset)
		{
			m_sParentValue = parentAsset;
		}

		/// <summary>
		/// Matches on m_sUnlockable equal to _sId. If nothing matches, Find returns null and
		/// reading m_oResource throws NullReferenceException.
		/// </summary>
		public Object getSpecialResource(string _sId)
		{
			if (m_bParent)
			{
				return m_dependantResources[0].m_aoResources.Find(oResource => oResource.m_sUnlockable.Equals(_sId)).m_oResource;
			}
			else
			{
				return m_aoResources.Find(oResource => oResource.m_sUnlockable.Equals(_sId)).m_oResource;
			}
		}

		/// <summary>
		/// onLoadDone uses this result to fill m_aoCurrentResources, so locked resources never
		/// enter the current list.
		/// </summary>
		public List<Resource> getSpecialResources(ePlatform _ePlatform)
		{
			List<Resource> aoSpecialResources = new List<Resource>();
			for (int i = 0; i < m_aoResources.Count; i++)
			{
				// A resource with no platform filter is on every platform.
				if ((m_aoResources[i].m_ePlatformFilter == ePlatform.NONE || m_aoResources[i].m_ePlatformFilter.contains(_ePlatform)) && m_aoResources[i].m_sUnlockable.checkUnlock())
				{
					aoSpecialResources.Add(m_aoResources[i]);
				}
			}

			return aoSpecialResources;
		}

		public string getEmptyAssetName()
		{
			return m_oEmptyAsset != null ? m_oEmptyAsset.name : "";
		}

		public List<Resource> getSpecialResources()
		{
			return getSpecialResources(GameUtils.getCurrentPlatform());
		}

		/// <summary>
		/// Lists control names in the super avatar's order. The result does not depend on this
		/// resource's own data.
		/// </summary>
		public List<string> getAllControls()
		{
			List<string> asControlList = new List<string>();
			for (int i = 0; i < AvatarManager.Instance.getSuperAvatar().m_controlList.Count; i++)
			{
				asControlList.Add(AvatarManager.Instance.getSuperAvatar().m_controlList[i].m_name);
			}

			return asControlList;
		}

		/// <summary>
		/// True for parent controls (m_bParent) and for child controls (m_sParentControl set), so
		/// it reports either end of the link.
		/// </summary>
		public bool hasParent()
		{
			if (m_bParent || !string.IsNullOrEmpty(m_sParentControl))
			{
				return true;
			}
			return false;
		}

		public bool hasNoParent()
		{
			return !hasParent();
		}

	}


	public class AvatarResources : SceneSingleton<AvatarResources>
	{
		[SerializeField] private AvatarResource[] m_aAssetResources;

		public Color[] m_aoPickerColors;

		/// <summary>
		/// Filled only by onLoadDone. Lookups made before the first load throw
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<string,AvatarResource> m_dAvatarResourcesByControlName = new Dictionary<string, AvatarResource>();

		/// <summary>
		/// Stays false until the first onLoadDone finishes. It limits the insertion of blank
		/// entries into the serialized dependant lists to one time.
		/// </summary>
		[NonSerialized] public bool m_bLoadDone = false;

		public void initialize()
		{
			// Removing before adding means repeated initialize calls leave one listener, so
			// onLoadDone runs once per load.
			SceneSingleton<SaveManager>.Instance.m_onLoadDone.RemoveListener(onLoadDone);
			SceneSingleton<SaveManager>.Instance.m_onLoadDone.AddListener(onLoadDone);
		}

		public void onLoadDone()
		{
			m_dAvatarResourcesByControlName.Clear();
			for (int i = 0; i < m_aAssetResources.Length; i++)
			{
				AvatarResource oResource = m_aAssetResources[i];
				// When two resources share a control name, the later one wins.
				m_dAvatarResourcesByControlName[oResource.m_sAvatarControlName] = oResource;
				oResource.m_aoCurrentResources.Clear();
				oResource.initChildControls();

				if (!string.IsNullOrEmpty(oResource.m_sParentControl))
				{
					for (int j = 0; j < oResource.m_dependantResources.Length; j++)
					{
						DependantResource dependantResource = oResource.m_dependantResources[j];
						if (oResource.m_allowEmptyOption && !m_bLoadDone)
						{
							// Inserts into the serialized list on the first load only, so later
							// loads keep a single blank entry at index 0.
							dependantResource.m_aoResources.Insert(0, new Resource());
						}

						// Points the map at each dependant list after the optional blank entry has
						// been added.
						oResource.m_dDependantResourcesByParentValue[dependantResource.m_keyValue] = dependantResource.m_aoResources;
						oResource.m_dependantResources[j] = dependantResource;
					}

					// The parent has to come earlier in m_aAssetResources than its children. The
					// map is filled in array order, so a later parent is not yet in it and this
					// lookup throws.
					m_dAvatarResourcesByControlName[oResource.m_sParentControl].addChildControl(oResource.m_sAvatarControlName);
				}

				// The current list is rebuilt on each load, so it reflects the unlock state and
				// platform at that moment.
				oResource.m_aoCurrentResources.AddRange(oResource.getSpecialResources());

				// Only flat controls get the blank entry here; child controls got theirs in their
				// dependant lists above. The blank's asset is m_oEmptyAsset, which may be null.
				if (oResource.m_allowEmptyOption && string.IsNullOrEmpty(oResource.m_sParentControl))
				{
					oResource.m_aoCurrentResources.Insert(0, new Resource(){ m_oResource = oResource.m_oEmptyAsset});
				}

				m_aAssetResources[i] = oResource;
			}

			//update avatar
			if (SceneSingleton<AvatarEditor>.Instance != null)
			{
				// The editor is refreshed before m_bLoadDone is set, so on the first load it still
				// reads false during this call.
				SceneSingleton<AvatarEditor>.Instance.onLoadDone();
			}

			m_bLoadDone = true;
		}

		/// <summary>
		/// An unknown controlName does nothing. When _avatar is passed, each child's chosen asset
		/// is also moved to the matching entry of its new list.
		/// </summary>
		public void updateChildControls(string controlName, string parentAsset, SuperAvatar _avatar = null)
		{
			if (m_dAvatarResourcesByControlName.ContainsKey(controlName))
			{
				foreach (string child in m_dAvatarResourcesByControlName[controlName].getChildControls())
				{
					updateParentAsset(child, parentAsset, _avatar);
				}
			}
		}

		/// <summary>
		/// Keeps the child's index. Example: the child's asset sits at index 2 under parent value A
		/// and the parent switches to B. The child gets B's entry at index 2, or "" if B has only
		/// two entries. An empty current asset, or one found in no list, clears the child to "".
		/// </summary>
		private void updateParentAsset(string _sControlName, string _sParentAsset, SuperAvatar _oAvatar=null)
		{
			int iAssetInParentIndex = -1;
			bool m_bFallBackToDefault = false;
			if(_oAvatar != null)
			{
				string sCurrentAsset = _oAvatar.GetAsset(_sControlName);
				if (string.IsNullOrEmpty(sCurrentAsset))
				{
					m_bFallBackToDefault = true;
				}
				else
				{
					// Read before setParentAsset, so this is still the list for the old parent
					// value.
					List<Resource> aoResources = m_dAvatarResourcesByControlName[_sControlName].getResourceList(false, true);
					iAssetInParentIndex = getAssetIndex(aoResources, sCurrentAsset);
					if (iAssetInParentIndex == -1)
					{
						// Also searches every dependant list, because the avatar's current asset
						// may come from a list other than the one for the old parent value.
						foreach (DependantResource _oDependantResource in m_dAvatarResourcesByControlName[_sControlName].m_dependantResources)
						{
							aoResources = _oDependantResource.m_aoResources;
							iAssetInParentIndex = getAssetIndex(aoResources, sCurrentAsset);
							if (iAssetInParentIndex != -1)
							{
								break;
							}
						}
					}

					if(iAssetInParentIndex == -1)
					{
						Debug.LogWarning("WOT: " + _sControlName + ", "+ _sParentAsset + ", " + sCurrentAsset);
						m_bFallBackToDefault = true;
					}
				}
			}

			// Must come before the next getResourceList call so that call returns the new parent's
			// list.
			m_dAvatarResourcesByControlName[_sControlName].setParentAsset(_sParentAsset);
			if (_oAvatar != null)
			{
				if (m_bFallBackToDefault)
				{
					_oAvatar.SetAsset(_sControlName, "", null);
				}
				else
				{
					if (iAssetInParentIndex > -1)
					{
						// Resets to empty when the new parent's list is shorter than the old index.
						List<Resource> aoNewResources = m_dAvatarResourcesByControlName[_sControlName].getResourceList(false, true);
						Object oAsset = iAssetInParentIndex < aoNewResources.Count ? aoNewResources[iAssetInParentIndex].m_oResource : null;
						_oAvatar.SetAsset(_sControlName, oAsset == null ? "" : oAsset.name, null);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first index whose non-null asset name equals _sCurrentAsset, or -1. Blank
		/// entries never match.
		/// </summary>
		private int getAssetIndex(List<Resource> _aoResources, string _sCurrentAsset)
		{
			for (int i = 0; i < _aoResources.Count; i++)
			{
				if (_aoResources[i] != null && _aoResources[i].m_oResource != null && _aoResources[i].m_oResource.name == _sCurrentAsset)
				{
					return i;
				}
			}

			return -1;
		}

		public AvatarResource getAvatarResource(string _sControlName)
		{
			// Unknown control names throw KeyNotFoundException.
			return m_dAvatarResourcesByControlName[_sControlName];
		}


		public Texture getTexture(string _sControlName, string _sAssetName)
		{
			// This direct cast throws InvalidCastException for a non-texture asset, while getMesh
			// uses 'as' and returns null instead.
			return (Texture)getResource(_sControlName, _sAssetName);
		}

		public Mesh getMesh(string _sControlName, string _sAssetName)
		{
			return getResource(_sControlName, _sAssetName) as Mesh;
		}

		public Sprite getSprite(string _sControlName, string _sAssetName)
		{
			return (Sprite)getResource(_sControlName, _sAssetName);
		}

		private Object getResource(string _sControlName, string _sAssetName)
		{
			if (_sAssetName == null)
			{
				return null;
			}

			// Example: "Heads/hat01" becomes "hat01". With no slash, LastIndexOf gives -1, the
			// index becomes 0, and the whole name is kept.
			int index = _sAssetName.LastIndexOf("/")+1; //might be an "objectPath"
			_sAssetName = _sAssetName.Substring(index, _sAssetName.Length - index);

			AvatarResource oResource = getAvatarResource(_sControlName);
			if (oResource.m_sParentControl.Length > 0)
			{
				// Child controls search only the unlocked list for the current parent value. A
				// miss logs a warning and returns null.
				List<Resource> aoResources = oResource.getResourceList();
				for (int i = 0; i < aoResources.Count; i++)
				{
					if (aoResources[i] != null && aoResources[i].m_oResource != null && aoResources[i].m_oResource.name == _sAssetName)
					{
						return aoResources[i].m_oResource;
					}
				}

				if (!String.IsNullOrEmpty(_sAssetName))
				{
					Debug.LogWarning("GetResource not found: " + _sControlName + " -> " + _sAssetName);
					return null;
				}
			}
			else
			{
				// Searches the current list first, then the full serialized list regardless of
				// unlocks, so locked assets already saved on an avatar still resolve.
				List<Resource> aoResources = oResource.m_aoCurrentResources;
				for (int i = 0; i < aoResources.Count; i++)
				{
					if (aoResources[i] != null && aoResources[i].m_oResource != null && aoResources[i].m_oResource.name == _sAssetName)
					{
						return aoResources[i].m_oResource;
					}
				}

				aoResources = oResource.getResourceList(false, true);
				for (int i = 0; i < aoResources.Count; i++)
				{
					if (aoResources[i] != null && aoResources[i].m_oResource != null && aoResources[i].m_oResource.name == _sAssetName)
					{
						return aoResources[i].m_oResource;
					}
				}

				if (!String.IsNullOrEmpty(_sAssetName))
				{
					Debug.LogWarning("GetResource not found: " + _sControlName + " -> " + _sAssetName);
					// An unknown name falls back to the empty asset, or else to the first current
					// resource.
					if (oResource.m_allowEmptyOption)
					{
						return oResource.m_oEmptyAsset;
					}
					else
					{
						return oResource.m_aoCurrentResources[0].m_oResource;
					}
				}
			}
			// Reached for an empty asset name on either kind of control, with no warning.
			return null;
		}

		private void updateStuff()
		{
		}
	}
}
