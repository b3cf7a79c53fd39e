/*
 * Applies avatar customization through a serialized list of named controls, each bound to scene
 * objects. SetFloat, SetAsset and SetColor turn a control's value into changes on transforms,
 * blendshapes, animators, materials, meshes, sprites or text, and record the last applied value
 * per name in m_dControlValues. GetAvatarData exports those records, and SetAvatarData replays
 * them. InitAvatar, called from Awake, fills the name lookup that every setter depends on and
 * chains duplicate names as linked controls. Animated SetAvatarData stores targets and start
 * values, and Update then interpolates between them over m_fMorphingDuration. The class also
 * places shirt-number digits through texture offsets in an atlas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;
using UnityEngine.Events;
using TMPro;


namespace bounce
{

    public class SuperAvatar : MonoBehaviour 
    {

		/// <summary>
		/// Classifies a recorded control name by the list it appears in: Team and Extras need a
		/// matching entry in m_teamControls or m_asExtraControls, and Avatar means neither. The
		/// switch matches only single flag values, so All (7) or any combination such as
		/// Team|Extras (6) falls through to the final return and accepts every name.
		/// </summary>
		public bool isDataType(string sDataName, DataType iDataType)
		{
			switch (iDataType)
			{
				case DataType.Avatar: return !this.isDataType(sDataName, DataType.Team) && !this.isDataType(sDataName, DataType.Extras);
				// List.Find returns null when no name matches, and that result is passed to
				// Utils.isNullOrEmpty.
				case DataType.Team: return !Utils.isNullOrEmpty(m_teamControls.Find((string sName) => { return sName == sDataName; }));
				case DataType.Extras: return !Utils.isNullOrEmpty(m_asExtraControls.Find((string sName) => { return sName == sDataName; }));
			}
			return true;
		}		

        public enum eAvatarType
        {
            GAME = 0,
            EDITOR = 1
        }

        /// <summary>
        /// Bit flags 1, 2 and 4, with All equal to 7; isDataType handles only the single flags
        /// directly.
        /// </summary>
        [System.Flags]
        public enum DataType {Avatar = 1 << 0, Team = 1 << 1, Extras = 1 << 2, All = Avatar | Team | Extras};

        public const string MASCOT_CONTROL_NAME   = "mascotIndex";
        public const string GENDER_CONTROL_NAME   = "maleOrFemale";
        /// <summary>
        /// Authoring list of controls; InitAvatar may rewrite the m_name of its entries, so names
        /// read from this list after Awake can carry a "_LINK_n" suffix.
        /// </summary>
        public List<CustomizationControl> m_controlList;
        /// <summary>
        /// Control names in list order after InitAvatar's renaming, filled once by InitAvatar.
        /// </summary>
        [System.NonSerialized]
        public List<string> m_asOrderedControls = new List<string>();
        /// <summary>
        /// Name-to-control lookup built by InitAvatar; every setter and getter returns early or
        /// fails for names missing here.
        /// </summary>
        private Dictionary<string, CustomizationControl> m_dControls = new Dictionary<string, CustomizationControl>();
        /// <summary>
        /// Base local position for each MoveRelative control, captured the first time SetFloat
        /// moves it, so each later call starts again from that base instead of adding offsets.
        /// </summary>
        private Dictionary<string, Vector3> m_dMovementReset = new Dictionary<string, Vector3>();
        /// <summary>
        /// Last value applied per control name, where a later write replaces an earlier one; during
        /// an animated SetAvatarData it holds the destination values that Update moves toward.
        /// </summary>
        private Dictionary<string, ControlValue> m_dControlValues = new Dictionary<string, ControlValue>();
        /// <summary>
        /// Names of RotateAxis and MoveRelative controls, including linked copies; SetAvatarData
        /// resets any of these that the incoming data does not mention.
        /// </summary>
        private List<string> m_asUndo = new List<string>();
        /// <summary>
        /// Raised when SetAvatarData finishes: at once for non-animated calls, or by Update when
        /// the morph reaches 1.
        /// </summary>
        public UnityEvent m_oOnAvatarSet = new UnityEvent();
        /// <summary>
        /// Raised at the start of every SetFloat, SetAsset and SetColor call, including calls for
        /// unknown names and calls made each frame by Update during a morph.
        /// </summary>
        public UnityEvent m_oOnAvatarDirty = new UnityEvent();
        /// <summary>
        /// Length of a morph in seconds; with 0.2 and a 0.05 s frame time the morph takes four
        /// frames.
        /// </summary>
        public float m_fMorphingDuration = 0.2f;
        /// <summary>
        /// True only while Update is replaying interpolated values, so the setters skip recording
        /// and the destinations in m_dControlValues survive.
        /// </summary>
        private bool m_bAnimating;
        /// <summary>
        /// Start values captured by setControlValues for animated Color and Float controls; Update
        /// interpolates from these toward m_dControlValues.
        /// </summary>
        private Dictionary<string, ControlValue> m_odAnimatedValues = new Dictionary<string, ControlValue>();
        public List<string> m_teamControls = new List<string>();
        public List<string> m_asExtraControls = new List<string>();
        /// <summary>
        /// Digit renderer shown alone for single-digit numbers; m_oNumber1 and m_oNumber2 show the
        /// tens and units digits of longer numbers.
        /// </summary>
        [SerializeField]
        private MeshRenderer    m_oNumber;
        [SerializeField]
        private MeshRenderer    m_oNumber1;
        [SerializeField]
        private MeshRenderer    m_oNumber2;
        /// <summary>
        /// Size of one atlas cell in texture coordinates: 64 columns across and 32 rows down.
        /// </summary>
        private const float     m_fSizeX = 1f / 64f;
        private const float     m_fSizeY = 1f / 32f;

		/// <summary>
		/// Set by SetAvatarData when an animated call starts, and cleared by Update once fMorph
		/// reaches 1.
		/// </summary>
		private bool m_bIsMorphing = false;
		private float m_fMorphingTime;

		/// <summary>
		/// Guards InitAvatar so that a second call, whether from Awake or made earlier by other
		/// code, does not rename controls again or add them to the lists twice.
		/// </summary>
		private bool m_bAvatarInitialized = false;

        void Awake()
        {
            InitAvatar();
        }

        /// <summary>
        /// Builds the lookup tables from m_controlList in order. Image and Projector materials are
        /// replaced with fresh copies, so later color and texture edits stay on this avatar. A
        /// control whose name was already registered is renamed to "&lt;name&gt;_LINK_&lt;n&gt;"
        /// and added to the first control's m_linkedControls. For example, three entries named
        /// "eyeSize" become "eyeSize", "eyeSize_LINK_0" and "eyeSize_LINK_1".
        /// </summary>
        public void InitAvatar()
        {
			if (m_bAvatarInitialized) return;
            m_bAvatarInitialized = true;
			for (int i = 0; i < m_controlList.Count; i++)
            {
                CustomizationControl oControl = m_controlList[i];
                foreach (Transform trans in oControl.m_controlObjects)
                {
                    if (trans == null) continue;

                    // Only Image and Projector get explicit copies; renderer materials are read
                    // later through .material and .materials, which Unity instances per renderer.
                    if (trans.GetComponent<Image>() != null)
                    {
                        trans.GetComponent<Image>().material = new Material(trans.GetComponent<Image>().material);
                    }
                    else if (trans.GetComponent<Projector>() != null)
                    {
                        trans.GetComponent<Projector>().material = new Material(trans.GetComponent<Projector>().material);
                    }
                }

                // Each control starts with an empty link list, so only the first control of a name
                // collects links, and SetFloat recursion stops after one level.
                oControl.m_linkedControls = new List<string>();
                if (m_dControls.ContainsKey(oControl.m_name))
                {
                    string sOriginalName = oControl.m_name;
                    // The suffix number is the first control's current link count, which keeps
                    // suffixes unique in list order.
                    oControl.m_name = oControl.m_name + "_LINK_" + m_dControls[oControl.m_name].m_linkedControls.Count.ToString();
                    m_dControls[sOriginalName].m_linkedControls.Add(oControl.m_name);
                }

                m_dControls[oControl.m_name] = oControl;
                m_asOrderedControls.Add(oControl.m_name);
                // Only these two types are reset to 0.5 by SetAvatarData when the incoming data
                // leaves them out.
                if (oControl.m_controlType == ControlType.RotateAxis || oControl.m_controlType == ControlType.MoveRelative)
                {
                    m_asUndo.Add(oControl.m_name);
                }
            }
        }

		public bool HasControl(string _sControlName)
		{
			return m_dControls.ContainsKey(_sControlName);
		}

        /// <summary>
        /// Uses the dictionary indexer, so an unknown name throws KeyNotFoundException instead of
        /// returning 0.
        /// </summary>
        public int GetControlObjectCount(string controlName)
        {
            return m_dControls[controlName].m_controlObjects.Length;
        }

        /// <summary>
        /// Returns the control's own array, so writes to its elements change the control itself.
        /// </summary>
        public Transform[] GetControlObjects(string _sControlName)
        {
            return m_dControls[_sControlName].m_controlObjects;
        }
		
		/// <summary>
		/// Applies a numeric value to a control and then to its linked copies. Values are clamped
		/// to 0..1 and used as the interpolation factor across m_vector2 (x = min, y = max). The
		/// exceptions are "avatarHeight", which is left unclamped, and MeshSelect, where the value
		/// is an object index. The value is recorded unless Update is animating.
		/// </summary>
		public void SetFloat(string _sControlName, float _fValue)
		{
            // Fires before the name check, so even a call with an unknown name marks the avatar
            // dirty.
            m_oOnAvatarDirty.Invoke();
            DebugManager.log(_sControlName + "->" + _fValue.ToString(), eLogFlags.AVATAR_EDITOR);
            if (!m_dControls.ContainsKey(_sControlName))
            {
                Debug.LogWarning("Control(float) not found: " + _sControlName);
                return;
            }

            CustomizationControl oControl = m_dControls[_sControlName];
            if (_sControlName != "avatarHeight" && oControl.m_controlType != ControlType.MeshSelect)
            {
                _fValue = Mathf.Clamp01(_fValue);
            }

            switch (oControl.m_controlType)
            {
                // Offset example: m_vector2 = (-0.1, 0.1) and value 0.75 give Lerp = 0.05, so each
                // object moves 0.05 times m_vector3, scaled by the avatar's lossy x scale, along
                // its local axes.
                case ControlType.MoveRelative:
                {
                    foreach(Transform transform in oControl.m_controlObjects)
                    {
                        // The base is stored by control name, so it is taken from the first
                        // control object processed on the first call, and every object of the
                        // control is then placed at that base before it is translated.
                        if (!m_dMovementReset.ContainsKey(_sControlName))
                        {
                            m_dMovementReset[_sControlName] = transform.localPosition;
                        }
                        
                        transform.localPosition = m_dMovementReset[_sControlName];
                        transform.Translate(this.transform.lossyScale.x * oControl.m_vector3 * Mathf.Lerp(oControl.m_vector2.x, oControl.m_vector2.y, _fValue), Space.Self);
                    }
                }
                    break;
                case ControlType.ScaleDecal:
                {
                    foreach (Transform transform in oControl.m_controlObjects)
                    {
                        transform.GetComponent<ProjectorScaler>().SetOrtographicSize(Mathf.Lerp(oControl.m_vector2.x, oControl.m_vector2.y, _fValue));
                    }
                }
                    break;
                // Each axis whose m_vector3 component is positive is set to
                // LerpUnclamped(m_vector2.x, m_vector2.y, value); unclamped lerp lets an unclamped
                // value such as avatarHeight scale past the range.
                case ControlType.Scale:
                {
                    Vector3 v3CounterScale = Vector3.one;
                    foreach (Transform transform in oControl.m_controlObjects)
                    {
                        if (oControl.m_vector3.x > 0)
                        {
                            transform.localScale = new Vector3(Mathf.LerpUnclamped(oControl.m_vector2.x, oControl.m_vector2.y, _fValue), transform.localScale.y, transform.localScale.z);
                        }
                        if (oControl.m_vector3.y > 0)
                        {
                            transform.localScale = new Vector3(transform.localScale.x, Mathf.LerpUnclamped(oControl.m_vector2.x, oControl.m_vector2.y, _fValue), transform.localScale.z);
                        }
                        if (oControl.m_vector3.z > 0)
                        {
                            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Mathf.LerpUnclamped(oControl.m_vector2.x, oControl.m_vector2.y, _fValue));
                        }


                        // Counter scale takes the reciprocals of the last object's scale, placing
                        // 1/y in x and 1/x in y. For example, a scale of (2, 1, 1) gives (1, 0.5,
                        // 1). With no control objects the counter scale stays at one.
                        v3CounterScale = new Vector3(1 / transform.localScale.y, 1 / transform.localScale.x, 1 / transform.localScale.z);
                    }

                    foreach (Transform transform in oControl.m_counterScaleObjects)
                    {
                        transform.localScale = v3CounterScale;
                    }
                }
                    break;
                // Transform.Rotate adds to the current rotation, so the method turns by the
                // difference between the new and old angles, reading the old value from GetFloat.
                // Example: range (-30, 30), old value 0.5 (0°) and new value 1 (30°) rotate by
                // +30°. The result is correct only while m_dControlValues holds the value actually
                // applied.
                case ControlType.RotateAxis:
                {
                    float fLastValue = GetFloat(oControl.m_name);
                    foreach (Transform transform in oControl.m_controlObjects)
                    {
                        transform.Rotate(oControl.m_vector3, Mathf.Lerp(oControl.m_vector2.x, oControl.m_vector2.y, _fValue) -
                                                                 Mathf.Lerp(oControl.m_vector2.x, oControl.m_vector2.y, fLastValue), Space.Self);
                    }
                }
                    break;
                case ControlType.Blendshape:
                {
                    for (int i = 0; i < oControl.m_controlObjects.Length; i++)
                    {
                        SkinnedMeshRenderer skinnedMesh = oControl.m_controlObjects[i].GetComponent<SkinnedMeshRenderer>();
                        for (int j = 0; j < oControl.m_ints.Length; j++)
                        {
                            // Blendshape indices past the mesh's blendShapeCount, and renderers
                            // without a mesh, are skipped.
                            if (skinnedMesh.sharedMesh != null && oControl.m_ints[j] < skinnedMesh.sharedMesh.blendShapeCount)
                            {
                                skinnedMesh.SetBlendShapeWeight(oControl.m_ints[j], Mathf.Lerp(oControl.m_vector2.x, oControl.m_vector2.y, _fValue));
                            }
                        }
                    }
                }
                    break;
                case ControlType.AnimationLayer:
                {
                    foreach (Transform transform in oControl.m_controlObjects)
                    {
                        Animator animator = transform.GetComponent<Animator>();
                        // An inactive or disabled Animator is left unchanged, yet the value is
                        // still recorded below.
                        if (animator.isActiveAndEnabled)
                        {
                            animator.SetLayerWeight(animator.GetLayerIndex(oControl.m_string), Mathf.Lerp(oControl.m_vector2.x,oControl.m_vector2.y, _fValue));
                        }
                    }
                }
                    break;
                case ControlType.AnimatorParameterFloat:
                {
                    foreach (Transform transform in oControl.m_controlObjects)
                    {
                        Animator animator = transform.GetComponent<Animator>();
                        if (animator.isActiveAndEnabled)
                        {
                            animator.SetFloat(oControl.m_string, Mathf.Lerp(oControl.m_vector2.x, oControl.m_vector2.y, _fValue));
                        }
                    }
                }
                    break;
                // Exact float comparison: a value of 2 shows only element 2 and hides the rest,
                // while a fractional value such as 1.5 hides every object.
                case ControlType.MeshSelect:
                {
                    for (int i = 0; i < oControl.m_controlObjects.Length; i++)
                    {
                        if (oControl.m_controlObjects[i] != null)
                        {
                            oControl.m_controlObjects[i].gameObject.SetActive(((float)i == _fValue));
                        }
                    }
                }
                    break;
                default:
                {
                    Debug.LogError ("SHOULD NOT REACH THIS POINT. control " + _sControlName + ", value " + _fValue.ToString());
                }
                    break;
            }

            // Update sets m_bAnimating while it replays frames, so the interpolated values never
            // replace the destination in m_dControlValues.
            if (!m_bAnimating)
            {
                AddControlValue(new ControlValue(_sControlName, _fValue));
            }

            // Links get the same value after clamping; only SetFloat forwards to links, while
            // SetAsset and SetColor affect the named control alone.
            foreach (string _sLInked in oControl.m_linkedControls)
            {
                SetFloat(_sLInked, _fValue);
            }
		}
		
		/// <summary>
		/// Passes an empty asset name, so the value recorded is "". A MeshChange control called
		/// this way disables its renderers and keeps its old mesh, while TextureChange and
		/// SpriteChange apply the given object directly.
		/// </summary>
		public void SetAsset(string _sControlName, object _oAsset)
		{
			SetAsset(_sControlName, "", _oAsset);
		}
		
		/// <summary>
		/// Applies an asset or a text string to a control. When _oAsset is null, the mesh, texture
		/// or sprite is looked up by control and asset name through AvatarResources. The asset name
		/// is recorded unless Update is animating.
		/// </summary>
		public void SetAsset(string _sControlName, string _sAsset, object _oAsset = null)
		{
            m_oOnAvatarDirty.Invoke();
			if ( ! m_dControls.ContainsKey(_sControlName) )
			{
                Debug.LogWarning("Control(asset) not found: " + _sControlName);
				return;
			}
			
			CustomizationControl oControl = m_dControls[_sControlName];
            // Child controls are updated through AvatarResources before this control's own objects
            // change.
            if (SceneSingleton<AvatarResources>.Instance != null)
                SceneSingleton<AvatarResources>.Instance.updateChildControls(_sControlName, _sAsset, this);
			switch (oControl.m_controlType)
			{
				case ControlType.MeshChange:
				{
					Mesh oMesh = (_oAsset == null ? SceneSingleton<AvatarResources>.Instance.getMesh(_sControlName, _sAsset) : (Mesh)_oAsset);
					foreach(Transform transform in oControl.m_controlObjects)
                    {
						if (transform.GetComponent<MeshFilter>() != null)
						{
							// An empty asset name hides the renderer and leaves its current mesh
							// in place; a non-empty name shows the renderer and assigns the mesh.
							transform.GetComponent<MeshRenderer>().enabled = _sAsset.Length > 0;
							if (_sAsset.Length > 0)
							{
								transform.GetComponent<MeshFilter>().mesh = oMesh;
							}
						}
						else if (transform.GetComponent<SkinnedMeshRenderer>() != null)
						{
							transform.GetComponent<SkinnedMeshRenderer>().enabled = _sAsset.Length > 0;
							if (_sAsset.Length > 0)
							{
								Mesh oSharedMesh = oMesh;
								transform.GetComponent<SkinnedMeshRenderer>().sharedMesh = oSharedMesh;
							}
						}
					}
				}
					break;
				case ControlType.TextureChange:
				{
					Texture oTexture = (_oAsset == null ? SceneSingleton<AvatarResources>.Instance.getTexture(_sControlName, _sAsset) : (Texture)_oAsset);
					foreach(Transform transform in oControl.m_controlObjects)
					{
						// Component checks run in the order MeshRenderer, SkinnedMeshRenderer,
						// Projector, Image, and the first match takes the texture. An empty
						// m_string writes to the "_diffuse" property.
						if (transform.GetComponent<MeshRenderer>() != null)
						{
							if (oControl.m_string.Length > 0)
							{
								transform.GetComponent<MeshRenderer>().material.SetTexture(oControl.m_string, oTexture);
							}
							else
							{
								transform.GetComponent<MeshRenderer>().material.SetTexture("_diffuse", oTexture);
							}
						}
						else if (transform.GetComponent<SkinnedMeshRenderer>() != null)
						{
							if (oControl.m_string.Length > 0)
							{
								transform.GetComponent<SkinnedMeshRenderer>().material.SetTexture(oControl.m_string, oTexture);
							}
							else
							{
								transform.GetComponent<SkinnedMeshRenderer>().material.SetTexture("_diffuse", oTexture);
							}
						}
						else if (transform.GetComponent<Projector>())
						{
							if (oControl.m_string.Length > 0)
							{
								transform.GetComponent<Projector>().material.SetTexture(oControl.m_string, oTexture);
							}
							else
							{
								transform.GetComponent<Projector>().material.SetTexture("_diffuse", oTexture);
							}
						}
						else if (transform.GetComponent<Image>())
						{
							// The Image is hidden when no texture was resolved. SetMaterialDirty
							// makes the UI rebuild with the copied material that InitAvatar set
							// up.
							transform.GetComponent<Image>().enabled =  oTexture != null;
                            if (oControl.m_string.Length > 0)
							{
								transform.GetComponent<Image>().material.SetTexture(oControl.m_string, oTexture);
							}
							else
							{
								transform.GetComponent<Image>().material.SetTexture("_diffuse", oTexture);
							}
                            transform.GetComponent<Image>().SetMaterialDirty();
						}
					}
				}
					break;
				case ControlType.SpriteChange:
				{
					Sprite oSprite = (_oAsset == null ? SceneSingleton<AvatarResources>.Instance.getSprite(_sControlName, _sAsset) : (Sprite)_oAsset);
					foreach(Transform transform in oControl.m_controlObjects)
                    {
						if (transform.GetComponent<SpriteRenderer>() != null)
						{
							transform.GetComponent<SpriteRenderer>().sprite = oSprite;
						}
						else if (transform.GetComponent<Image>())
						{
							transform.GetComponent<Image>().sprite = oSprite;
						}
					}
				}
					break;
				// For Text controls the asset name itself is the text, and the first of the three
				// TextMeshPro component types found on the object receives it.
				case ControlType.Text:
				{
					foreach(Transform transform in oControl.m_controlObjects)
                    {
						if (transform.GetComponent<RTLTextMeshPro>() != null)
						{
							transform.GetComponent<RTLTextMeshPro>().text = _sAsset;
						}
						else if (transform.GetComponent<TextMeshPro>() != null)
						{
							transform.GetComponent<TextMeshPro>().text = _sAsset;
						}
						else if (transform.GetComponent<TextMeshProUGUI>() != null)
						{
							transform.GetComponent<TextMeshProUGUI>().text = _sAsset;
						}
					}
				}
					break;
				default:
				{
					Debug.LogError ("SHOULD NOT REACH THIS POINT. control " + _sControlName + ", asset " + _sAsset);
				}
					break;
			}
            // The recorded value holds only the asset name; an object passed in directly is not
            // kept, so replaying this record resolves the name again.
            if (!m_bAnimating)
            {
                AddControlValue(new ControlValue(_sControlName, _sAsset));
            }
		}
		
		/// <summary>
		/// Sets a material color or fills vertex colors on each control object. A Color control
		/// writes the main color when m_string is empty, or the named shader property otherwise.
		/// The color is recorded unless Update is animating.
		/// </summary>
		public void SetColor(string _sControlName, Color _cColor)
		{
            m_oOnAvatarDirty.Invoke();
			if ( ! m_dControls.ContainsKey(_sControlName) )
			{
                Debug.LogWarning("Control(color) not found: " + _sControlName);
				return;
			}
			
			CustomizationControl oControl = m_dControls[_sControlName];
			switch (oControl.m_controlType)
			{
				case ControlType.Color:
				{
					foreach(Transform transform in oControl.m_controlObjects)
                    {
						// Every material slot on the renderer receives the color, through the
						// per-renderer copies that .materials returns.
						if (transform.GetComponent<MeshRenderer>() != null)
						{
							foreach(Material material in transform.GetComponent<MeshRenderer>().materials)
							{
								if (oControl.m_string == "")
								{
									material.color = _cColor;
								}
								else
								{
									material.SetColor(oControl.m_string, _cColor);
								}
							}
						}
						else if (transform.GetComponent<SkinnedMeshRenderer>() != null)
						{
							foreach (Material material in transform.GetComponent<SkinnedMeshRenderer>().materials)
							{
								if (oControl.m_string == "")
								{
									material.color = _cColor;
								}
								else
								{
									material.SetColor(oControl.m_string, _cColor);
								}
							}
						}
						else if (transform.GetComponent<Projector>() != null)
						{
							if (oControl.m_string == "")
							{
								transform.GetComponent<Projector>().material.color = _cColor;
							}
							else
							{
								transform.GetComponent<Projector>().material.SetColor(oControl.m_string, _cColor);
							}
						}
						else if (transform.GetComponent<Image>() != null)
						{
							if (oControl.m_string == "")
							{
								transform.GetComponent<Image>().material.color = _cColor;
							}
							else
							{
								transform.GetComponent<Image>().material.SetColor(oControl.m_string, _cColor);
							}
						}
					}
				}
					break;
				// Every vertex gets the same color. MeshFilter.mesh gives this object's own mesh,
				// while a skinned renderer's sharedMesh is written directly.
				case ControlType.VertexColor:
				{
					foreach(Transform controlObject in oControl.m_controlObjects)
					{
						Mesh mesh = null;
						if (controlObject.GetComponent<MeshFilter>() != null) mesh = controlObject.GetComponent<MeshFilter>().mesh;
						else if (controlObject.GetComponent<SkinnedMeshRenderer>() != null) mesh = controlObject.GetComponent<SkinnedMeshRenderer>().sharedMesh;
						if (mesh != null)
						{
							Color32[] cols = new Color32[mesh.vertexCount];
							for (int i = 0; i < cols.Length; i++) cols[i] = _cColor;
							mesh.colors32 = cols;
						}
					}
				}
					break;
				default:
				{
					Debug.LogError ("SHOULD NOT REACH THIS POINT. control " + _sControlName + ", color " + _cColor.ToString());
				}
					break;
			}
            if (!m_bAnimating)
            {
                AddControlValue(new ControlValue(_sControlName, _cColor));
            }
        }
		
		/// <summary>
		/// Returns a control's current value on the normalized scale that SetFloat accepts, and 0
		/// for unknown names. Most types read live state from the first control object, turned back
		/// into 0..1 with InverseLerp across m_vector2. RotateAxis, MoveRelative and the default
		/// branch return the recorded value instead.
		/// </summary>
		public float GetFloat(string name)
		{
			if ( ! m_dControls.ContainsKey(name) )
			{
				return 0;
			}
			
			CustomizationControl oControl = m_dControls[name];
			// Stays null when the control has no objects; the types that read live state need at
			// least one object.
			Transform transform = null;
			if (oControl.m_controlObjects.Length > 0)
			{
				transform = oControl.m_controlObjects[0];
			}
			
			
			switch (oControl.m_controlType)
			{
				case ControlType.MoveRelative:
					if (m_dControlValues.ContainsKey(name))
					{
						return m_dControlValues[name].m_float;	
					}
					else
					{
						// With no record, returns the factor where the lerped offset is zero. For
						// example, a range of (-30, 30) gives 0.5 and a range of (0, 10) gives 0.
						return Mathf.InverseLerp(oControl.m_vector2.x, oControl.m_vector2.y, 0);
					}
					
				case ControlType.ScaleDecal:
					return Mathf.InverseLerp(oControl.m_vector2.x, oControl.m_vector2.y, transform.GetComponent<ProjectorScaler>().OrtographicSize);
					
				case ControlType.Scale:
					{
						// Averages the first object's scale over the axes with a nonzero m_vector3
						// component. For example, axes x and z with scale (1.2, 1, 0.8) average
						// 1.0, which is 0.5 in a range of (0.8, 1.2). With no such axis, num stays
						// 0 and the average is 0/0.
						float num = 0, localScale = 0;
						if (oControl.m_vector3.x != 0)
						{
							num++;
							localScale += transform.localScale.x;
						}
						if (oControl.m_vector3.y != 0)
						{
							num++;
							localScale += transform.localScale.y;
						}
						if (oControl.m_vector3.z != 0)
						{
							num++;
							localScale += transform.localScale.z;
						}
						localScale /= num;
						
						return Mathf.InverseLerp(oControl.m_vector2.x, oControl.m_vector2.y, localScale);
					}
					
				case ControlType.RotateAxis:

					if (m_dControlValues.ContainsKey(name))
					{
                        return m_dControlValues[name].m_float;
					}
					else
					{
						return Mathf.InverseLerp(oControl.m_vector2.x, oControl.m_vector2.y, 0);
					}
					
				// Reads only the first index in m_ints on the first object, even when SetFloat
				// wrote several.
				case ControlType.Blendshape:
					SkinnedMeshRenderer skinnedMesh = transform.GetComponent<SkinnedMeshRenderer>();
					return Mathf.InverseLerp(oControl.m_vector2.x, oControl.m_vector2.y, skinnedMesh.GetBlendShapeWeight(oControl.m_ints[0]));
					
				case ControlType.AnimationLayer:
					Animator animator = transform.GetComponent<Animator>();

					return Mathf.InverseLerp(oControl.m_vector2.x, oControl.m_vector2.y, animator.GetLayerWeight(animator.GetLayerIndex(oControl.m_string)));
					
				case ControlType.AnimatorParameterFloat:
                    Animator aniFloat = transform.GetComponent<Animator>();
                    return Mathf.InverseLerp(oControl.m_vector2.x, oControl.m_vector2.y, aniFloat.GetFloat(oControl.m_string));
					
				// With no objects, falls back to the recorded index. Otherwise it returns the
				// index of the first non-null active object, or 0 when none is active.
				case ControlType.MeshSelect:
                    if (oControl.m_controlObjects.Length == 0)
                    {
                        if (m_dControlValues.ContainsKey(name))
                        {
                            return m_dControlValues[name].m_float;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    int iCurrentIndex = 0;
                    for (int i = 0; i < oControl.m_controlObjects.Length; i++)
                    {
                        if (oControl.m_controlObjects[i] != null &&
                            oControl.m_controlObjects[i].gameObject.activeSelf)
                        {
                            iCurrentIndex = i;
                            break;
                        }
                    }
					
					return iCurrentIndex;

				default:

					if (m_dControlValues.ContainsKey(name))
					{
						return m_dControlValues[name].m_float;	
					}
					else
					{
						return 0;
					}
			}
		}
		
		/// <summary>
		/// Reads a color back from the first control object, returning transparent black (all zero)
		/// for unknown names, unsupported types, or objects with no matching component. Image
		/// components are not checked here, so Color controls on UI images read as zero.
		/// </summary>
		public Color GetColor(string name)
		{
			if ( ! m_dControls.ContainsKey(name) )
			{
				return Vector4.zero;
			}
			
			CustomizationControl oControl = m_dControls[name];
			switch (oControl.m_controlType)
			{
				case ControlType.Color:
				{
					Transform transform = oControl.m_controlObjects[0];
                    if (transform.GetComponent<MeshRenderer>() != null)
					{
						if (oControl.m_string == "")
						{
							return transform.GetComponent<MeshRenderer>().material.color;
						}
						else
						{
							return transform.GetComponent<MeshRenderer>().material.GetColor(oControl.m_string);
						}
					}
					else if (transform.GetComponent<SkinnedMeshRenderer>() != null)
					{
						if (oControl.m_string == "")
						{
							return transform.GetComponent<SkinnedMeshRenderer>().material.color;
						}
						else
						{
							return transform.GetComponent<SkinnedMeshRenderer>().material.GetColor(oControl.m_string);
						}
					}
					else if (transform.GetComponent<Projector>())
					{
						if (oControl.m_string == "")
						{
							return transform.GetComponent<Projector>().material.color;
						}
						else
						{
							return transform.GetComponent<Projector>().material.GetColor(oControl.m_string);
						}
					}
				}
					break;
				case ControlType.VertexColor:
				{
					Transform transform = oControl.m_controlObjects[0];
					// Reads the first vertex's color, and only when the mesh has vertex colors.
					if (transform.GetComponent<MeshFilter>() != null)
					{
						if (transform.GetComponent<MeshFilter>().mesh.colors.Length > 0)
						{
							return transform.GetComponent<MeshFilter>().mesh.colors32[0];
						}
					}
					else if (transform.GetComponent<SkinnedMeshRenderer>() != null)
					{
						if (transform.GetComponent<SkinnedMeshRenderer>().sharedMesh.colors.Length > 0)
						{
							return transform.GetComponent<SkinnedMeshRenderer>().sharedMesh.colors[0];
						}
					}
				}
					break;
			}
			
			return Vector4.zero;
		}
		
		/// <summary>
		/// True for any recorded value, whether float, color or asset.
		/// </summary>
		public bool HasAsset(string name)
		{
			return m_dControlValues.ContainsKey(name);
		}
		
		/// <summary>
		/// Returns the recorded value's m_string whatever the value's type, or "" when nothing is
		/// recorded.
		/// </summary>
		public string GetAsset(string name)
		{
			if (m_dControlValues.ContainsKey(name))
			{
				return m_dControlValues[name].m_string;
			}
			return "";
			
		}

        /// <summary>
        /// Keyed by name, so a later value for a control replaces the earlier one.
        /// </summary>
        private void AddControlValue(ControlValue controlValue)
        {
            m_dControlValues[controlValue.m_name] = controlValue;
        }

		/// <summary>
		/// Replays one recorded value through the setter that matches its type; null is ignored,
		/// and m_color is read as RGBA in indices 0 to 3.
		/// </summary>
		public void SetControlValue(ControlValue _oControlValue)
		{
			if (_oControlValue == null)
			{
				return;
			}
			
			switch (_oControlValue.m_controlValueType)
			{
				case ControlValueType.Color:
					this.SetColor(_oControlValue.m_name, new Color(_oControlValue.m_color[0], _oControlValue.m_color[1], _oControlValue.m_color[2], _oControlValue.m_color[3]));
					break;
				case ControlValueType.String:
					SetAsset(_oControlValue.m_name, _oControlValue.m_string);
					break;
				case ControlValueType.Float:
					SetFloat(_oControlValue.m_name, _oControlValue.m_float);
					break;
			}
		}

		/// <summary>
		/// Requires at least one entry in m_teamControls, because the list indexer throws on an
		/// empty list. It goes through the object overload, so the recorded asset name is "".
		/// </summary>
		public void SetTeamData(Texture _oTextureJersey)
		{
			SetAsset(m_teamControls[0], _oTextureJersey);
		}

        /// <summary>
        /// Randomizes the whole avatar first, then applies the given data without animation, hiding
        /// or resets, so only controls missing from the data keep their random values.
        /// </summary>
        public void SetAvatarDataRandomizeMissing(AvatarData _oAvatarData, string _sName)
        {
            AvatarRandomizer randomizer = SceneSingleton<AvatarRandomizer>.Instance;
            randomizer.randomizeAvatarByName(_sName, this);
            SetAvatarData(_oAvatarData, false, false, false);
        }
		
		/// <summary>
		/// Applies a saved avatar. With _bUndoMissing, controls that the data leaves out are reset
		/// before the values are applied: gender goes to 0, asset controls that allow an empty
		/// option get that option, and RotateAxis or MoveRelative controls go to 0.5. With
		/// _bAnimated, Color and most Float values are interpolated over the next frames in place
		/// of an immediate change.
		/// </summary>
		public void SetAvatarData(AvatarData _oAvatarData, bool _bAnimated = true, bool _bHideStuff = false, bool _bUndoMissing = true)
		{
			// Clears start values left from an earlier animated call so they are not replayed
			// again.
			if (_bAnimated)
			{
				m_odAnimatedValues.Clear();
			}
			
			// Replaces a null array in place on the caller's object, so later reads of that data
			// see an empty array.
			if (_oAvatarData.values == null)
			{
				_oAvatarData.values = new ControlValue[0];
				Debug.LogWarning("Empty avatar");
			}

			if (_bUndoMissing)
			{
				// set gender
				if (_oAvatarData.GetControlValue(SuperAvatar.GENDER_CONTROL_NAME) == null)
				{
					SetFloat(SuperAvatar.GENDER_CONTROL_NAME, 0);
				}

				// set texture/mesh options
				foreach (CustomizationControl oControl in m_controlList)
				{
					// Names here come from m_controlList, which InitAvatar may have renamed, so a
					// linked copy is reset only when the data also lacks its suffixed name.
					if (m_teamControls.Contains(oControl.m_name)) continue; // we do not reset team controls
					
					if (_oAvatarData.GetControlValue(oControl.m_name) == null)
					{

						// we have not found this control in our new data
						if (oControl.m_controlType == ControlType.TextureChange ||
						    oControl.m_controlType == ControlType.MeshChange || 
						    oControl.m_controlType == ControlType.SpriteChange)
						{
							if (SceneSingleton<AvatarResources>.Instance.getAvatarResource(oControl.m_name).m_allowEmptyOption )
	                        {
	                            string sEmptyAsset = SceneSingleton<AvatarResources>.Instance.getAvatarResource(oControl.m_name).getEmptyAssetName();
	                            SetAsset (oControl.m_name, sEmptyAsset);
							}
						}
					}
				}
				
				// reset missing rotate and move controls to their middle value
				List<string> atUndo = new List<string>(m_asUndo);
				// A value present for a base control also removes its linked copies from the reset
				// list. For example, data with "headTilt" keeps both "headTilt" and
				// "headTilt_LINK_0" from being reset.
				foreach (ControlValue oValue in _oAvatarData.values)
				{
					if (atUndo.Contains(oValue.m_name))
					{
						atUndo.Remove(oValue.m_name);
						foreach (string linkedControlValue in m_dControls[oValue.m_name].m_linkedControls)
						{
							atUndo.Remove(linkedControlValue);
						}
					}
				}

				foreach (string undo in atUndo)
				{
					SetFloat(undo, 0.5f);
				}
            }
	
			// Resets run first and the incoming values second, so any value in the data wins over
			// a reset.
			setControlValues(_oAvatarData.values, _bAnimated);
			// A new animated call during a morph does not restart the timer. With a 0.2 s duration
			// and 0.15 s already elapsed, the new values complete in 0.05 s.
			if (!m_bIsMorphing)
			{
				m_fMorphingTime = 0;
				m_bIsMorphing = _bAnimated;
			}
            // For animated calls this event is left to Update, which raises it when fMorph reaches
            // 1.
            if (!_bAnimated)
            {
                m_oOnAvatarSet.Invoke();
            }

            if (_bHideStuff)
            {
                if (GetComponent<SuperAvatarHead>() != null)
                {
                    GetComponent<SuperAvatarHead>().hideStuff();
                }
                else
                {
                    Debug.LogWarning("No Avatar Head");
                }
            }
		}


		/// <summary>
		/// Applies each value whose name is a known control and skips the rest silently. In
		/// animated mode, Color and most Float values are not applied: their destination goes into
		/// m_dControlValues and the current value, read through GetColor or GetFloat, goes into
		/// m_odAnimatedValues for Update to interpolate.
		/// </summary>
		public void setControlValues(ControlValue[] _aoValues, bool _bAnimated = false)
		{
			foreach (ControlValue oValue in _aoValues)
			{
				if (m_dControls.ContainsKey(oValue.m_name))
				{
					switch (oValue.m_controlValueType)
					{
						case ControlValueType.Color:
						{
							if (_bAnimated)
							{
								m_dControlValues[oValue.m_name] = oValue;
								ControlValue c = new ControlValue(oValue.m_name, GetColor(oValue.m_name));
								m_odAnimatedValues[oValue.m_name] = c;
							}
							else
							{
								SetColor(oValue.m_name, new Color(oValue.m_color[0], oValue.m_color[1], oValue.m_color[2], oValue.m_color[3]));

							}
							
						}
							break;
						// Assets and text have no interpolation, so they apply immediately even
						// when animated.
						case ControlValueType.String:
							SetAsset(oValue.m_name, oValue.m_string);
							break;
						case ControlValueType.Float:
						{
							ControlType type = m_dControls[oValue.m_name].m_controlType;
							// RotateAxis, MoveRelative and MeshSelect apply immediately. Recording
							// the destination first would make RotateAxis compute its delta from
							// that destination and make GetFloat capture it as the MoveRelative
							// start, and the fractional steps in between would hide every
							// MeshSelect object.
							if (_bAnimated &&
							    (type != ControlType.RotateAxis && 
							     type != ControlType.MoveRelative &&
							     type != ControlType.MeshSelect))
							{
								m_dControlValues[oValue.m_name] = oValue;
								ControlValue c = new ControlValue(oValue.m_name, GetFloat(oValue.m_name));
								m_odAnimatedValues[oValue.m_name] = c;
							}
							else
							{
								SetFloat(oValue.m_name, oValue.m_float);
							}
						}
							break;
					}
				}
            }
		}
		
		/// <summary>
		/// Copies the recorded values whose names pass isDataType. For example, DataType.Team keeps
		/// only names listed in m_teamControls, while All keeps everything, the same as
		/// GetAvatarData.
		/// </summary>
		public AvatarData GetAllAvatarData(DataType iDataTypeToGet = DataType.All)
		{
            AvatarData avatarData = new AvatarData();
            Dictionary<string, ControlValue> dControlValues = new Dictionary<string, ControlValue>();
            foreach (KeyValuePair<string, ControlValue> keyValuePair in m_dControlValues)
            {
				if (this.isDataType (keyValuePair.Key, iDataTypeToGet))
				{
					dControlValues [keyValuePair.Key] = keyValuePair.Value;
				}
            }
            avatarData.values = new ControlValue[dControlValues.Count];
            dControlValues.Values.CopyTo(avatarData.values, 0);
			return avatarData;
		}

		/// <summary>
		/// Exports every recorded value, in the dictionary's enumeration order.
		/// </summary>
		public AvatarData GetAvatarData()
		{
            AvatarData avatarData = new AvatarData();
			avatarData.values = new ControlValue[m_dControlValues.Count];
			m_dControlValues.Values.CopyTo(avatarData.values, 0);
			return avatarData;

		}

		/// <summary>
		/// While morphing, moves each captured start value toward its destination in
		/// m_dControlValues and applies the result through the setters. oTarget holds the start
		/// value and oSource the destination. Only Color and Float values are stored as start
		/// values, so only those two types are handled.
		/// </summary>
		public void Update()
		{
			if (m_bIsMorphing)
			{
				// Makes the setters skip recording, so the destinations in m_dControlValues stay
				// unchanged while the interpolated values are applied.
				m_bAnimating = true;
				m_fMorphingTime += Time.deltaTime;
				// Progress is capped at 1. Example: a 0.2 s duration with 0.05 s frames gives
				// 0.25, 0.5, 0.75 and then 1.
				float fMorph = Mathf.Min(1.0f, m_fMorphingTime / m_fMorphingDuration);
				
				foreach ( ControlValue oTarget in m_odAnimatedValues.Values )
				{
					if (m_dControlValues.ContainsKey(oTarget.m_name))
					{
						ControlValue oSource = m_dControlValues[oTarget.m_name];
						switch (oSource.m_controlValueType)
						{
                        case ControlValueType.Color:
                                SetColor(oSource.m_name, new Color(Mathf.Lerp(oTarget.m_color[0], oSource.m_color[0], fMorph),
											   					   Mathf.Lerp(oTarget.m_color[1], oSource.m_color[1], fMorph),
											   					   Mathf.Lerp(oTarget.m_color[2], oSource.m_color[2], fMorph),
											   					   Mathf.Lerp(oTarget.m_color[3], oSource.m_color[3], fMorph)));
							break;
                        case ControlValueType.Float:
							SetFloat(oSource.m_name, Mathf.Lerp(oTarget.m_float, oSource.m_float, fMorph));
							break;
						}
					}
				}
				
				m_bAnimating = false;
				// At full progress every value has been applied at its destination, so morphing
				// stops and completion is signaled.
				if (fMorph >= 1)
				{
					m_bIsMorphing = false;
					m_oOnAvatarSet.Invoke();
				}
			}
		}
		
		/// <summary>
		/// True when no gender value is recorded, or when the recorded float equals 0 by
		/// Utils.approximately.
		/// </summary>
		public bool IsMale()
		{
			return (( ! m_dControlValues.ContainsKey(SuperAvatar.GENDER_CONTROL_NAME) ) || Utils.approximately(m_dControlValues[SuperAvatar.GENDER_CONTROL_NAME].m_float, 0));
		}
		
		/// <summary>
		/// Shows a shirt number with atlas digits. A team id of 2 or -2 gives team row 1. A
		/// negative number shows "00" on the two-digit pair, 0 to 9 uses the single renderer, and
		/// larger numbers are split into tens and units (23 gives 2 and 3). Afterwards
		/// "numbersMove" is set to _fDisp through SetFloat.
		/// </summary>
		public void setPlayerNumber(int _iPlayerNumber, int _iTeamId, int _iShirtIndex, float _fDisp)
		{
			int iTeamIndex = Mathf.Abs(_iTeamId) - 1;
			int iPlayerNumber = _iPlayerNumber / 10;
			int iPlayerNumber2 = _iPlayerNumber % 10;
			
			if (_iPlayerNumber < 0)
			{
				m_oNumber.gameObject.SetActive(false);
				m_oNumber1.gameObject.SetActive(true);
				m_oNumber2.gameObject.SetActive(true);
				setNumber(m_oNumber1, 0, _iShirtIndex, iTeamIndex);
				setNumber(m_oNumber2, 0, _iShirtIndex, iTeamIndex);
			}
			else if (_iPlayerNumber < 10)
			{
				m_oNumber.gameObject.SetActive(true);
				m_oNumber1.gameObject.SetActive(false);
				m_oNumber2.gameObject.SetActive(false);
				setNumber(m_oNumber, _iPlayerNumber, _iShirtIndex, iTeamIndex);
			}
			else
			{
				m_oNumber.gameObject.SetActive(false);
				m_oNumber1.gameObject.SetActive(true);
				m_oNumber2.gameObject.SetActive(true);
				
				iPlayerNumber = _iPlayerNumber / 10;
				iPlayerNumber2 = _iPlayerNumber % 10;
				
				setNumber(m_oNumber1, iPlayerNumber, _iShirtIndex, iTeamIndex);
				setNumber(m_oNumber2, iPlayerNumber2, _iShirtIndex, iTeamIndex);
			}
			
			SetFloat("numbersMove", _fDisp);
		}
		
		/// <summary>
		/// Selects one atlas cell by texture offset. Each shirt index owns 10 columns of digits,
		/// and team rows count down from the top. Example: shirt 2, digit 7 and team 3 give x =
		/// 27/64 = 0.421875 and y = 1 - 4/32 = 0.875.
		/// </summary>
		private void setNumber(Renderer _oRenderer, int _iNumber, int _iShirtIndex, int _TeamIndex)
		{
			float x = (float)(_iShirtIndex * 10 + _iNumber) * m_fSizeX;
			float y = 1 - ((float)_TeamIndex * m_fSizeY) - m_fSizeY;
			// Renderer.material gives this renderer its own material copy, so the offset does not
			// spread to other digits.
			_oRenderer.material.SetTextureOffset("_BaseMap", new Vector2(x,y));
		}

		/// <summary>
		/// Throws KeyNotFoundException for unknown names instead of returning null.
		/// </summary>
		public CustomizationControl GetControl(string _sControlName)
		{
			return m_dControls[_sControlName];
		}

		/// <summary>
		/// Stops at the first extra control that has no asset (or an asset name containing "empty")
		/// and a value that truncates to 0. The achievement is checked only when every extra
		/// control has something set, or when there are no extra controls at all.
		/// </summary>
		public void checkExtras()
		{
			foreach (string extraControlName in m_asExtraControls)
			{
				string sAsset = this.GetAsset(extraControlName);
				int iValue = (int)this.GetFloat(extraControlName);
				if (Utils.isNullOrEmpty(sAsset) || sAsset.Contains("empty"))
				{
					if (iValue == 0)
					{
						return;
					}
				}
			}

			StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.FEELING_FRESH);
		}


        /// <summary>
        /// Counts the controls in m_controlList by control type, using two parallel lists in
        /// first-seen order, and logs one "Type - count" line per type.
        /// </summary>
        void showStats()
        {
            List < string > asControlTypes = new List<string>();
            List<int> aiCounters = new List<int>();

            foreach (CustomizationControl oControl in m_controlList)
            {
                string sControlType = oControl.m_controlType.ToString();
                if (!asControlTypes.Contains(sControlType))
                {
                    asControlTypes.Add(sControlType);
                    aiCounters.Add(0);
                }

                aiCounters[asControlTypes.IndexOf(sControlType)]++;

            }

            string sStats = "";
            int iCount = 0;
            foreach (string s in asControlTypes)
            {
                sStats += s + " - " + aiCounters[iCount++] + "\n";
            }


            Debug.Log(sStats);
        }

    }

}
