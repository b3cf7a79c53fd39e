/*
 * Builds a random look for a SuperAvatar by appending ControlValue entries to the shared
 * m_aoControlValues list in a fixed order: gender, assets, colors, floats, asset-or-empty groups,
 * then mesh selections. The result is wrapped in an AvatarData and applied through SetAvatarData.
 * The male or female tables are chosen from the avatar's gender after the optional gender roll.
 * Filters read the values already in the list, so a filter only sees controls that were set
 * earlier in this sequence.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    public class AvatarRandomizer : SceneSingleton<AvatarRandomizer>
    {
        #region LOCATIONS (Enums)

        /// <summary>
        /// Each of these controls stores an index into the avatar's control objects, not an asset
        /// name.
        /// </summary>
        [Header("General")]
        [SerializeField] private string[] m_meshSelectControls = null;

        [Header("Male")]
        [SerializeField] private string[] m_randomizableAssets = null;
        [SerializeField] private ColorControl[] m_randomizableColors = null;
        [SerializeField] private FloatControl[] m_randomizableFloats = null;
        /// <summary>
        /// Each filter removes fixed indices from one target control's candidate list when its
        /// AssetFilter matches a value already chosen.
        /// </summary>
        [SerializeField] private List<AvatarResourceFilter> m_aoFilters = new List<AvatarResourceFilter>();
        /// <summary>
        /// Each group gives a non-empty asset to at most one of its controls and the empty asset to
        /// the rest.
        /// </summary>
        [SerializeField] private AssetOrEmptyAsset[] m_asAssetOrEmptyAsset = null;

        [Header("Female")]
        [SerializeField] private string[] m_randomizableAssets_female = null;
        [SerializeField] private ColorControl[] m_randomizableColors_female = null;
        [SerializeField] private FloatControl[] m_randomizableFloats_female = null;
        [SerializeField] private AssetOrEmptyAsset[] m_asAssetOrEmptyAsset_female = null;

        [Header("LINKED")]
        [SerializeField] private List<LinkedControl> m_linkedControls = null;

        #endregion

        #region STRUCTS

        [System.Serializable]
        public class AssetFilter
        {
            public string m_sControlName;
            public List<UnityEngine.Object> m_aoValues = new List<UnityEngine.Object>();

            /// <summary>
            /// Passes unconditionally when no control name is set; otherwise compares the string
            /// already chosen for that control against the names of m_aoValues.
            /// </summary>
            public bool checkFilter(List<ControlValue> _aoControlValues)
            {
                if(Utils.isNullOrEmpty(m_sControlName))
                {
                    return true;
                }

                string sValue = _aoControlValues.Find(o => o.m_name.Equals(m_sControlName)).m_string;
                // For example, if the chosen value for the named control is "HairLong" and one
                // listed object is named "HairLong", the filter passes.
                return m_aoValues.Where(o => o.name.Equals(sValue)).Count() > 0;
            }
        }

        [System.Serializable]
        public class AvatarResourceFilter
        {
            public AssetFilter m_oFilter = null;
            public string m_sTargetControlName = "";
            /// <summary>
            /// These are walked from last to first, so with ascending indices each removal leaves
            /// the lower indices still pointing at the intended resources.
            /// </summary>
            public List<int> m_aiRemoveIndex = new List<int>();
        }

        [System.Serializable]
        public class ColorControl
        {
            /// <summary>
            /// Every control named here receives the same color.
            /// </summary>
            public string[] m_avatarControlName = null;
            public Color[] m_colors = null;
            public AssetFilter m_oFilter = null;
        }

        [System.Serializable]
        public struct AssetNoAssetEntry
        {
            public string m_sControl;
            /// <summary>
            /// Cumulative threshold compared against a single roll shared by the whole group.
            /// </summary>
            public float m_fProbability;
        }

        [System.Serializable]
        public struct AssetOrEmptyAsset
        {
            /// <summary>
            /// A group gets a non-empty asset when a uniform roll exceeds this value, so 0.3 gives
            /// about a 70% chance of an asset.
            /// </summary>
            public float m_fProbabilityEmpty;
            public AssetNoAssetEntry[] m_asControls;
        }

        [System.Serializable]
        public struct FloatControl
        {
            public string m_avatarControlName;
            /// <summary>
            /// x is the lower limit and y the upper limit of the float range.
            /// </summary>
            public Vector2 m_limits;
            public string[] m_linkedControlNames;
        }

        [System.Serializable]
        public struct LinkedControl
        {
            public string m_sourceControl;
            public string m_destControl;
        }

        #endregion

        #region ATTRIBUTES

        /// <summary>
        /// Rebuilt on each randomizeAvatar call; the helpers and filters both read it and append to
        /// it.
        /// </summary>
        private List<ControlValue> m_aoControlValues = null;

        #endregion

        #region METHODS

        /// <summary>
        /// Seeding from the name's hash makes the same name replay the same random sequence for as
        /// long as that hash stays the same.
        /// </summary>
        public void randomizeAvatarByName(string oAvatarName, SuperAvatar _oAvatar, bool _bAnim = false, bool _bRandomGender = true)
        {
            //store general random state
            UnityEngine.Random.State rs = UnityEngine.Random.state;

            //random generation
            UnityEngine.Random.InitState(oAvatarName.GetHashCode());

			randomizeAvatar(_oAvatar, _bAnim, _bRandomGender);

            // Restores the global generator so that other users of UnityEngine.Random are not left
            // on the seeded sequence.
            UnityEngine.Random.state = rs;
        }

        public void randomizeAvatar(SuperAvatar _oAvatar, bool _bAnim = false, bool _bRandomGender = false)
        {
            _oAvatar.SetFloat("mascotIndex", 0.0f);
            if(_bRandomGender)
            {
                // The integer overload excludes the upper bound, so this yields 0 or 1.
                _oAvatar.SetFloat("maleOrFemale", UnityEngine.Random.Range(0, 2));
            }

            bool bFemale = !_oAvatar.IsMale();

            m_aoControlValues = new List<ControlValue>();
            // Gender is recorded first so that the final data carries the value that was actually
            // used.
            m_aoControlValues.Add(new ControlValue("maleOrFemale", _oAvatar.GetFloat("maleOrFemale")));

			// RANDOM COMPONENTS
			string[] pRandomComponents = bFemale ? m_randomizableAssets_female : m_randomizableAssets;

			// Each component's chosen asset name is also pushed to AvatarResources so that
			// dependent child controls follow it.
			foreach(string sComponent in pRandomComponents)
            {
                // ADD TO LOCAL DATA
                string sName =  addRandomAssetControlValue(sComponent, bFemale);

                // UPDATE CONTROLS
                SceneSingleton<AvatarResources>.Instance.updateChildControls(sComponent, sName);
            }

			// RANDOM COLORS
			ColorControl[] pRandomColors = bFemale ? m_randomizableColors_female : m_randomizableColors;
            foreach(ColorControl oColorControl in pRandomColors)
            {
                Color oColor;

                // An unfiltered control uses its own palette, or the shared picker colors when its
                // palette is empty.
                if(Utils.isNullOrEmpty(oColorControl.m_oFilter.m_sControlName))
                {
                    oColor = (oColorControl.m_colors.Length == 0) ? UnityUtils.getRandom(SceneSingleton<AvatarResources>.Instance.m_aoPickerColors) : UnityUtils.getRandom(oColorControl.m_colors);
                }
                else
                {
                    // When the filter fails, the control is skipped and no color is added for any
                    // of its names.
                    if(!oColorControl.m_oFilter.checkFilter(m_aoControlValues)) continue;

                    oColor = UnityUtils.getRandom(oColorControl.m_colors);
                }

                // Setup all assets with same controls
                foreach(string sComponent in oColorControl.m_avatarControlName)
                {
                    m_aoControlValues.Add(new ControlValue(sComponent, oColor));
                }
            }

			// RANDOM FLOATS
			FloatControl[] pRandomFloats = bFemale ? m_randomizableFloats_female : m_randomizableFloats;

			foreach(FloatControl oFloatControl in pRandomFloats)
            {
                FloatControl tmpFloatControl = oFloatControl;

                // The float overload is inclusive at both ends.
                float fValue = UnityEngine.Random.Range(tmpFloatControl.m_limits.x, tmpFloatControl.m_limits.y);
                m_aoControlValues.Add(new ControlValue(tmpFloatControl.m_avatarControlName, fValue));

                // Linked controls receive exactly the same value, for example to keep paired
                // features symmetric.
                foreach(string linkedName in tmpFloatControl.m_linkedControlNames)
                {
                    m_aoControlValues.Add(new ControlValue(linkedName, fValue));
                }
            }

            foreach(AssetOrEmptyAsset oAssetOrEmpty in bFemale ? m_asAssetOrEmptyAsset_female : m_asAssetOrEmptyAsset)
            {
                bool bEmptyAsset = UnityEngine.Random.value > oAssetOrEmpty.m_fProbabilityEmpty;
                // One roll is shared by all entries of the group and compared against each
                // cumulative threshold.
                float fValue = UnityEngine.Random.value;
                bool bAssetSelected = false;

                for(int i = 0; i < oAssetOrEmpty.m_asControls.Length;++i)
                {
                    AssetNoAssetEntry oEntry = oAssetOrEmpty.m_asControls[i];

                    // The first entry whose threshold exceeds the roll is chosen, and the last
                    // entry is the fallback. With thresholds 0.3, 0.6, 1.0 and a roll of 0.5, the
                    // second entry gets an asset and the other two get the empty asset.
                    if(bEmptyAsset && !bAssetSelected && (i == oAssetOrEmpty.m_asControls.Length - 1 || fValue < oEntry.m_fProbability))
                    {
                        // The empty resource is excluded here, so the selected control always gets
                        // a real asset pick.
                        addRandomAssetControlValue(oEntry.m_sControl,bFemale, true);
                        bAssetSelected = true;
                    }
                    else
                    {
                        m_aoControlValues.Add(new ControlValue(oEntry.m_sControl, SceneSingleton<AvatarResources>.Instance.getAvatarResource(oEntry.m_sControl).getEmptyAssetName()));
                        // Linked controls are reset to index 0, the same slot that getRandomAsset
                        // treats as the empty entry.
                        updateLinked(oEntry.m_sControl, 0, bFemale);
                    }
                }
            }

			// RANDOM SELECT
			string[] pMeshControls = m_meshSelectControls;

			foreach(string sControl in pMeshControls)
            {
                // Gender-dependent meshes are matched by asset name to a control object's
                // transform name; if nothing matches, index 0 is used.
                if(SceneSingleton<AvatarResources>.Instance.getAvatarResource(sControl).m_dependsOnGender)
                {
                    string sAsset = getRandomAsset(sControl, bFemale);

                    // Loop over controls to get the index of the selected one
                    int iControlObject = 0;
                    Transform[] aControls = _oAvatar.GetControlObjects(sControl);
                    for(int i = 0; i < aControls.Length; ++i)
                    {
                        if(aControls[i].name == sAsset)
                        {
                            iControlObject = i;
                            break;
                        }
                    }

                    m_aoControlValues.Add(new ControlValue(sControl, iControlObject));    // Random choice among number of elements in control object
                }
                else
                {
                    // The integer range excludes the count, so the index falls in [0, count).
                    int iControlObject = UnityEngine.Random.Range(0, _oAvatar.GetControlObjectCount(sControl));
                    m_aoControlValues.Add(new ControlValue(sControl, iControlObject));    // Random choice among number of elements in control object
                }
            }

            //Create Avatar
            {
                AvatarData oAvatarData = new AvatarData();
                oAvatarData.values = m_aoControlValues.ToArray();
                // The accumulated list becomes the avatar's data in a single call.
                _oAvatar.SetAvatarData(oAvatarData, _bAnim, false, true);
            }
        }

        private string addRandomAssetControlValue(string _sControlName, bool _bFemale = false, bool _bRemoveEmpty = false)
        {
            int iIndex;
            // The returned index refers to the unfiltered gendered list, which is what
            // updateLinked expects.
            string sAsset = getRandomAsset(_sControlName,out iIndex, _bFemale, _bRemoveEmpty);

            ControlValue cp = new ControlValue(_sControlName, sAsset);
            m_aoControlValues.Add(cp);

            updateLinked(_sControlName, iIndex, _bFemale);

            return sAsset;
        }

        private void updateLinked(string _sControlName, int _iIndex, bool _bFemale)
        {
            //update linked
            foreach(LinkedControl oLinkedControlEntry in m_linkedControls)
            {
                if(oLinkedControlEntry.m_sourceControl.Equals(_sControlName))
                {
                    // The source index is applied directly to the destination's gendered list, so
                    // both lists must be parallel and at least as long.
                    Resource oRes = SceneSingleton<AvatarResources>.Instance.getAvatarResource(oLinkedControlEntry.m_destControl).getResourceListGender(_bFemale, true)[_iIndex];
                    UnityEngine.Object oAsset = oRes.m_oResource;

                    // A null resource maps to an empty asset name.
                    string sAsset = oAsset != null ? oAsset.name : "";
                    m_aoControlValues.Add(new ControlValue(oLinkedControlEntry.m_destControl, sAsset));
                }
            }
		}

		/// <summary>
		/// Convenience overload for callers that need only the name and not the index.
		/// </summary>
		private string getRandomAsset(string _sControlName, bool _bFemale = false, bool _bRemoveEmpty = false)
		{
            int iAdjustedIndex;
			return getRandomAsset(_sControlName, out iAdjustedIndex, _bFemale, _bRemoveEmpty);
		}

        private string getRandomAsset(string _sControlName, out int _iSelectedIndex, bool _bFemale = false, bool _bRemoveEmpty = false)
        {
            _iSelectedIndex = 0;
            string sAsset = "";

            // An unfiltered copy is kept so that the pick can be mapped back to its original
            // index.
            List<Resource> aoResourceList = new List<Resource>(SceneSingleton<AvatarResources>.Instance.getAvatarResource(_sControlName).getResourceListGender(_bFemale, true));
            if(aoResourceList.Count > 0)
            {
                List<Resource> aoResourceListFilterd = new List<Resource>(SceneSingleton<AvatarResources>.Instance.getAvatarResource(_sControlName).getResourceListGender(_bFemale, true));

                for(int i = 0; i < m_aoFilters.Count; i++)
                {
                    // Several filters can match in turn, and each one's indices apply to the list
                    // as left by the previous removals.
                    if(m_aoFilters[i].m_sTargetControlName.Equals(_sControlName) && m_aoFilters[i].m_oFilter.checkFilter(m_aoControlValues))
                    {
                        for(int r = m_aoFilters[i].m_aiRemoveIndex.Count - 1; r >= 0; r--)
                        {
                            aoResourceListFilterd.RemoveAt(m_aoFilters[i].m_aiRemoveIndex[r]);
                        }
                    }
                }

                if(_bRemoveEmpty)
                {
                    // Index 0 is removed after the filter removals, on the assumption that it is
                    // the empty entry.
                    aoResourceListFilterd.RemoveAt(0);
                }

                UnityEngine.Object oAsset = RandomUtils.getRandomElement(aoResourceListFilterd).m_oResource;
                // Matched by object reference, taking the first match. Example: full list [empty,
                // A, B], filter removes 1, pick B, and the index is 2.
                _iSelectedIndex = aoResourceList.FindIndex(oRes => oRes.m_oResource == oAsset);

				if(oAsset != null)
                {
					sAsset = oAsset.name;
				}
            }

            // Returns "" with index 0 when the control has no resources or the pick has no object.
            return sAsset;
		}

        #endregion
    }
}
