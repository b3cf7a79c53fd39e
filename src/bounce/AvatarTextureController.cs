/*
 * Renders each configured avatar view through its own camera into a runtime render texture, and
 * shows that texture on a private copy of the renderers' material. Awake builds the material and
 * texture for every entry and renders each one once. After that, Update and LateUpdate render
 * again only when a flag is set: the avatar's dirty event sets a full re-render, and the blink
 * calls set a re-render of the face entries only. Every instance shares static counters that cap
 * how many render passes run per frame; a pass that hits the cap leaves its flags set so it runs
 * on a later call. The texture swaps between a big and a small size depending on whether
 * MenuManager is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class AvatarTextureController : MonoBehaviour
    {
        /// <summary>
        /// One render target: the camera that draws it, the object shown only while rendering, the
        /// renderers that display the result, and the big and small pixel sizes.
        /// </summary>
        [System.Serializable]
        public class AvatarTexture
        {
            public Vector2Int m_vBigTextureSize;
            public Vector2Int m_vSmallTextureSize;
            public GameObject m_oMaster;
            public Camera m_oCamera;
            public Renderer[] m_oRenderers;
            public List<Pair<RuntimePlatform, int>> m_aoReductionFactor;
            /// <summary>
            /// Marks an entry that is re-rendered on face-only requests (blinking) as well as on
            /// full ones.
            /// </summary>
            public bool m_bFace;

            /// <summary>
            /// Runtime objects created in Awake; they are not saved with the component and are
            /// destroyed in OnDestroy.
            /// </summary>
            [System.NonSerialized]
            public RenderTexture m_oRenderTexture;
            [System.NonSerialized]
            public Material m_oMaterial;
            [System.NonSerialized]
            public bool m_bUsingBig = true;
        }

        /// <summary>
        /// Shared by every instance, together with m_iCurrentCount and m_iCurrentFrame, so the cap
        /// limits render passes across all avatars in one frame.
        /// </summary>
        public static int m_iMaxPerFrame = 123;

        [SerializeField]
        [Range(1, 8)]
        int m_iAntiAliasing;
        [SerializeField]
        string m_sTextureParam = "_MainTex";
        [SerializeField]
        public AvatarTexture[] m_asAvatarTextures;

        bool m_bRenderNeeded;
        bool m_bRenderNeededFace;
        bool m_bBlinking;
        SuperAvatar m_oAvatar;

        static int m_iCurrentCount = 0;
        static int m_iCurrentFrame = -1;

        void Awake()
        {
            m_oAvatar = GetComponentInParent<SuperAvatar>();
            // Any change reported by the avatar marks every entry for a re-render.
            m_oAvatar.m_oOnAvatarDirty.AddListener(setRenderNeeded);
            for (int i = 0; i < m_asAvatarTextures.Length; ++i)
            {
                setupMaterial(m_asAvatarTextures[i]);
                createRenderTexture(m_asAvatarTextures[i]);
                // This first render bypasses the per-frame cap and the pending flags.
                renderTexture(m_asAvatarTextures[i]);
            }
        }

        void setupMaterial(AvatarTexture _oAvatarTexture)
        {
            // Copies the first renderer's material and assigns the copy to all renderers, so the
            // texture bound below changes only this avatar and not the shared asset.
            _oAvatarTexture.m_oMaterial = new Material(_oAvatarTexture.m_oRenderers[0].material);
            _oAvatarTexture.m_oMaterial.name += "_Runtime";

            for (int i = 0; i < _oAvatarTexture.m_oRenderers.Length; ++i)
            {
                _oAvatarTexture.m_oRenderers[i].material = _oAvatarTexture.m_oMaterial;
            }
        }
        void createRenderTexture(AvatarTexture _oAvatarTexture)
        {
            Vector2Int vSize = getSize(_oAvatarTexture);
            // The camera's current target texture serves as the template for every setting except
            // size and anti-aliasing. It must be non-null on the first call. When the texture is
            // recreated, the template is the previous runtime texture, which already holds the
            // copied settings.
            RenderTexture oPrototype = _oAvatarTexture.m_oCamera.targetTexture;
            _oAvatarTexture.m_oRenderTexture = new RenderTexture(vSize.x, vSize.y, 0);
            _oAvatarTexture.m_oRenderTexture.anisoLevel = oPrototype.anisoLevel;
            _oAvatarTexture.m_oRenderTexture.autoGenerateMips = oPrototype.autoGenerateMips;
            _oAvatarTexture.m_oRenderTexture.useMipMap = oPrototype.useMipMap;
            _oAvatarTexture.m_oRenderTexture.depth = oPrototype.depth;
            _oAvatarTexture.m_oRenderTexture.filterMode = oPrototype.filterMode;
            _oAvatarTexture.m_oRenderTexture.format = oPrototype.format;
            _oAvatarTexture.m_oRenderTexture.wrapMode = oPrototype.wrapMode;
            _oAvatarTexture.m_oRenderTexture.name = oPrototype.name + "_Runtime";
            _oAvatarTexture.m_oRenderTexture.antiAliasing = m_iAntiAliasing;
            _oAvatarTexture.m_oRenderTexture.Create();
            // Binds the new texture to the material and points the camera at it, so the material
            // samples whatever the camera draws.
            _oAvatarTexture.m_oMaterial.SetTexture(m_sTextureParam, _oAvatarTexture.m_oRenderTexture);
            _oAvatarTexture.m_oCamera.targetTexture = _oAvatarTexture.m_oRenderTexture;
        }

        public void setBlinking()
        {
            m_bBlinking = true;
            m_bRenderNeededFace = true;
        }
        public void stoppedBlinking()
        {
            m_bBlinking = false;
            m_bRenderNeededFace = true;
        }

        public void setRenderNeededIfBlinking()
        {
            // Assigns rather than sets, so when not blinking this also clears a pending face-only
            // request.
            m_bRenderNeededFace = m_bBlinking;
        }

        public void setRenderNeeded()
        {
            m_bRenderNeeded = true;
        }

        void Update()
        {
            // Called from both Update and LateUpdate, so a pass that the cap blocked in Update can
            // still run in LateUpdate.
            renderTexture();
        }
        void LateUpdate()
        {
            renderTexture();
        }

        public void renderTexture()
        {
            if (m_bRenderNeeded || m_bRenderNeededFace)
            {
                // One call uses one slot of the shared budget, however many entries it renders.
                // When the budget is spent, both flags stay set for the next try.
                if (!checkRenderCountPerFrame())
                {
                    return;
                }

                for (int i = 0; i < m_asAvatarTextures.Length; ++i)
                {
                    // A full request renders every entry; a face-only request renders only entries
                    // marked m_bFace.
                    if (m_bRenderNeeded || m_asAvatarTextures[i].m_bFace)
                    {
                        renderTexture(m_asAvatarTextures[i]);
                    }
                }
                m_bRenderNeeded = false;
                m_bRenderNeededFace = false;
            }
        }

        void renderTexture(AvatarTexture _oAvatarTexture)
        {
            if (_oAvatarTexture.m_oMaster != null)
            {
                // The big size is used while MenuManager is enabled, the small size otherwise.
                bool bBig = StateMachineSingleton<MenuManager>.Instance.enabled;

                // The texture is rebuilt only when the mode changed and the two sizes actually
                // differ. With equal sizes the flag is left as it is and the existing texture is
                // kept.
                if ((_oAvatarTexture.m_bUsingBig != bBig) && (_oAvatarTexture.m_vBigTextureSize != _oAvatarTexture.m_vSmallTextureSize))
                {
                    RenderTexture oPrev = _oAvatarTexture.m_oRenderTexture;
                    _oAvatarTexture.m_bUsingBig = bBig;
                    // The new texture is created before the old one is destroyed, because
                    // createRenderTexture reads the camera's current target (the old texture) as
                    // its template.
                    createRenderTexture(_oAvatarTexture);
                    Destroy(oPrev);
                }
                // The master object and the camera are switched on only for this one manual Render
                // call, then put back: the master is turned off and the camera returns to its
                // previous enabled state.
                _oAvatarTexture.m_oMaster.SetActive(true);
                bool bCameraEnabled = _oAvatarTexture.m_oCamera.enabled;
                _oAvatarTexture.m_oCamera.enabled = true;
                _oAvatarTexture.m_oCamera.Render();
                _oAvatarTexture.m_oCamera.enabled = bCameraEnabled;
                _oAvatarTexture.m_oMaster.SetActive(false);
            }
        }

        private bool checkRenderCountPerFrame()
        {
            // The first call in a new frame resets the shared count. For example, with a cap of
            // 123, the 124th call in the same frame returns false.
            if (Time.frameCount != m_iCurrentFrame)
            {
                m_iCurrentFrame = Time.frameCount;
                m_iCurrentCount = 0;
            }
            return ++m_iCurrentCount <= m_iMaxPerFrame;
        }

        void OnDestroy()
        {
            for (int i = 0; i < m_asAvatarTextures.Length; ++i)
            {
                Destroy(m_asAvatarTextures[i].m_oRenderTexture);
                Destroy(m_asAvatarTextures[i].m_oMaterial);
            }

            // The listener is removed only while the EventManager scene singleton still exists.
            if (SceneSingleton<EventManager>.Instance)
            { 
                m_oAvatar?.m_oOnAvatarDirty.RemoveListener(setRenderNeeded); 
            }
        }
        
        public Vector2Int getSize(AvatarTexture _oAvatarTexture)
        {
            // With the divisor fixed at 1, the chosen size passes through unchanged: a 512x256 big
            // size gives 512x256.
            Vector2Int vSize = _oAvatarTexture.m_bUsingBig ? _oAvatarTexture.m_vBigTextureSize : _oAvatarTexture.m_vSmallTextureSize;
            int iAntiAliasing = 1;
            return vSize / iAntiAliasing;
        }
    }
}
