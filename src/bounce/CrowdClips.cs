/*
 * Drives one crowd member's vertex-shader sprite animation by pushing per-frame UV vectors into
 * its own material. initialize caches the material, the shader property IDs and the frame rate,
 * and randomizes the anchor scale. setData then copies per-frame UV tables from the CrowdManager
 * singleton and packs them into combined vectors. setAnimation picks a clip and restarts the
 * change timer. updateClip, called each frame, advances the frame counter, switches to a queued or
 * manager-chosen clip when a clip ends, and uploads vectors only when the integer frame changes;
 * the class also owns one optional attached extra object whose renderers can be tinted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    public class CrowdClips : MonoBehaviour
    {
        [SerializeField]
        private Vector2 m_vMinMaxScaleX = new Vector2(0.9f, 1.1f);

        [SerializeField]
        private Vector2 m_vMinMaxScaleY = new Vector2(0.9f, 1.1f);

        [NonSerialized]
        public Material m_oMaterial;

        [SerializeField]
        public MeshRenderer m_oHair;

        [SerializeField]
        public bool m_bMaleOrFemale;

        [SerializeField]
        private Transform m_oAssetLink;



        [SerializeField]
        private Transform m_oAnchor;

        //How much the next clip will start at random
        [NonSerialized]
        public float m_Offset100 = 0.2f;

        /// <summary>
        /// Speed multiplier applied to the frame rate in updateClip; 2 plays twice as fast, 0
        /// freezes the current frame.
        /// </summary>
        [NonSerialized]
        public float m_fVelocity = 1.0f;

        /// <summary>
        /// Fractional absolute frame position; it is truncated to an int to index the per-frame
        /// arrays, so every array must be longer than the clip's end frame.
        /// </summary>
        private float m_fCurrentFrame;

        [NonSerialized]
        public CrowdManager.VertexClips m_oCurrentClip;

        /// <summary>
        /// Clip to switch to once the current one finishes; cleared after use, and a pending
        /// transition clip below is checked before it.
        /// </summary>
        [NonSerialized]
        public CrowdManager.VertexClips m_oWantedClip;

        [NonSerialized]
        public CrowdManager.VertexClips m_oWantedClipTransition;

        [NonSerialized]
        public bool m_bSeated;

        /// <summary>
        /// Restarted in setAnimation with a random duration; once it has run out, updateClip lets
        /// the manager replace a non-celebrating clip at its end.
        /// </summary>
        private Timer m_oChangeAnimation;

        private float m_fFPS;

        /// <summary>
        /// -1 matches no real frame, so the first updateClip always uploads the vectors.
        /// </summary>
        private int m_iLastFrame = -1;

        /// <summary>
        /// Shader property IDs cached in initialize so the per-frame SetVector calls avoid string
        /// lookups.
        /// </summary>
        private int m_iFrame;
        private int m_iDataD;
        private int m_iDataRGBA;
        private int m_iDataHair;
        private int m_iDataFace;
        private int m_iDataFaceAlpha;
        private int m_iFullD;
        private int m_iFullRGBA;
        private int m_iFullHair;
        private int m_iFullFace;
        private int m_iFullFaceAlpha;
        private int m_iFull;
        private int m_iFace;
        private int m_iHairPlusFrame;

        private Vector4[] m_oDataD;
        private Vector4[] m_oDataRGBA;
        private Vector4[] m_oDataHair;
        private Vector4[] m_oDataFace;
        private Vector4[] m_oDataFaceAlpha;
        private Vector4[] m_oFullD;
        private Vector4[] m_oFullRGBA;
        private Vector4[] m_oFullHair;
        private Vector4[] m_oFullFace;
        private Vector4[] m_oFullFaceAlpha;
        private Vector4[] m_oFull;
        private Vector4[] m_oFace;
        private Vector4[] m_oHairPlusFrame;

        private GameObject m_oExtra;

        /// <summary>
        /// Must run before setData and updateClip, which both use the material and IDs set here.
        /// Reading renderer.material gives this renderer its own material instance, so the
        /// per-character vectors set later don't change other crowd members.
        /// </summary>
        public void initialize(bool _bSeated)
        {
            MeshRenderer oMesh = GetComponentInChildren<MeshRenderer>();
            m_oMaterial = oMesh.material;

            m_iFrame = Shader.PropertyToID("_Frame");
            m_iDataD = Shader.PropertyToID("_DataD");
            m_iDataRGBA = Shader.PropertyToID("_DataRGBA");
            m_iDataHair = Shader.PropertyToID("_DataHair");
            m_iDataFace = Shader.PropertyToID("_DataFace");
            m_iDataFaceAlpha = Shader.PropertyToID("_DataAlpha");
            m_iFullD = Shader.PropertyToID("_FullD");
            m_iFullRGBA = Shader.PropertyToID("_FullRGBA");
            m_iFullHair = Shader.PropertyToID("_FullHair");
            m_iFullFace = Shader.PropertyToID("_FullFace");
            m_iFullFaceAlpha = Shader.PropertyToID("_FullAlpha");
            m_iFull = Shader.PropertyToID("_Full");
            m_iFace = Shader.PropertyToID("_Face");
            m_iHairPlusFrame = Shader.PropertyToID("_HairPlusFrame");

            m_oWantedClip = null;
            m_oWantedClipTransition = null;

            m_fFPS = SceneSingleton<CrowdManager>.Instance.m_fFramesPerSecond;
            m_bSeated = _bSeated;

            // Z stays 1, so only the flat sprite's width and height vary.
            m_oAnchor.localScale = new Vector3(RandomUtils.range(m_vMinMaxScaleX),RandomUtils.range(m_vMinMaxScaleY) ,1.0f);
        }

        /// <summary>
        /// Looks up frame info by texture name, picking the male or female sheet from
        /// m_bMaleOrFemale; Enumerable.First throws if no entry matches. Old UV lists feed the Data
        /// arrays, new UV lists feed the Full arrays, and both hair lists come from the caller.
        /// </summary>
        public void setData (List<Vector4> _oDataHair,List<Vector4> _oFullHair)
        {
            m_oDataD = SceneSingleton<CrowdManager>.Instance.m_aoFramesInfo.First(oData => oData.m_sTextureName == (m_bMaleOrFemale ? "txt_bounce_crowds_spriteSheetMale_D" : "txt_bounce_crowds_spriteSheetFemale_D")).m_aoUVOld.ToArray();
            m_oDataRGBA = SceneSingleton<CrowdManager>.Instance.m_aoFramesInfo.First(oData => oData.m_sTextureName == (m_bMaleOrFemale ? "txt_bounce_crowds_spriteSheetMale_RGBA" : "txt_bounce_crowds_spriteSheetFemale_RGBA")).m_aoUVOld.ToArray();
            m_oDataHair = _oDataHair.ToArray();
            m_oDataFace = SceneSingleton<CrowdManager>.Instance.m_aoFramesInfo.First(oData => oData.m_sTextureName == "txt_bounce_crowds_spriteSheetFace_D").m_aoUVOld.ToArray();
            m_oDataFaceAlpha = SceneSingleton<CrowdManager>.Instance.m_aoFramesInfo.First(oData => oData.m_sTextureName == "txt_bounce_crowds_spriteSheetFace_ALPHA").m_aoUVOld.ToArray();

            m_oFullD = SceneSingleton<CrowdManager>.Instance.m_aoFramesInfo.First(oData => oData.m_sTextureName == (m_bMaleOrFemale ? "txt_bounce_crowds_spriteSheetMale_D" : "txt_bounce_crowds_spriteSheetFemale_D")).m_aoUVNew.ToArray();
            m_oFullRGBA = SceneSingleton<CrowdManager>.Instance.m_aoFramesInfo.First(oData => oData.m_sTextureName == (m_bMaleOrFemale ? "txt_bounce_crowds_spriteSheetMale_RGBA" : "txt_bounce_crowds_spriteSheetFemale_RGBA")).m_aoUVNew.ToArray();
            m_oFullHair = _oFullHair.ToArray();
            m_oFullFace = SceneSingleton<CrowdManager>.Instance.m_aoFramesInfo.First(oData => oData.m_sTextureName == "txt_bounce_crowds_spriteSheetFace_D").m_aoUVNew.ToArray();
            m_oFullFaceAlpha = SceneSingleton<CrowdManager>.Instance.m_aoFramesInfo.First(oData => oData.m_sTextureName == "txt_bounce_crowds_spriteSheetFace_ALPHA").m_aoUVNew.ToArray();

            // Packs the xy of the diffuse and RGBA entries into one vector per frame; m_oFullRGBA
            // must be at least as long as m_oFullD.
            m_oFull = new Vector4[m_oFullD.Length];
            for (int i = 0; i < m_oFull.Length; i++)
            {
                m_oFull[i] = new Vector4(m_oFullD[i].x, m_oFullD[i].y, m_oFullRGBA[i].x, m_oFullRGBA[i].y);
            }

            m_oFace = new Vector4[m_oFullFace.Length];
            for (int i = 0; i < m_oFace.Length; i++)
            {
                m_oFace[i] = new Vector4(m_oFullFace[i].x, m_oFullFace[i].y, m_oFullFaceAlpha[i].x, m_oFullFaceAlpha[i].y);
            }

            // Hair xy plus the frame index in z; w is left at 0.
            m_oHairPlusFrame = new Vector4[m_oFullHair.Length];
            for (int i = 0; i < m_oHairPlusFrame.Length; i++)
            {
                m_oHairPlusFrame[i] = new Vector4(m_oFullHair[i].x, m_oFullHair[i].y, i);
            }


            // Sheet-wide sizes come from the z and w of the first entry only, so setData needs
            // non-empty lists.
            m_oMaterial.SetVector("_FullD_S", new Vector2(m_oFullD[0].z, m_oFullD[0].w));
            m_oMaterial.SetVector("_FullRGBA_S", new Vector2(m_oFullRGBA[0].z, m_oFullRGBA[0].w));
            m_oMaterial.SetVector("_FullHair_S", new Vector2(m_oFullHair[0].z, m_oFullHair[0].w));
            m_oMaterial.SetVector("_FullFace_S", new Vector2(m_oFullFace[0].z, m_oFullFace[0].w));
            m_oMaterial.SetVector("_FullAlpha_S", new Vector2(m_oFullFaceAlpha[0].z, m_oFullFaceAlpha[0].w));
        }

        public void updateClip()
        {
            // At 30 FPS, velocity 1 and a 0.02 s frame this adds 0.6 frames.
            m_fCurrentFrame += Time.deltaTime * m_fFPS * m_fVelocity;

            // Finished is tested with >= but wrapping only with >, so landing exactly on the end
            // frame counts as finished without wrapping.
            bool bIsAnimationFinished = m_fCurrentFrame >= m_oCurrentClip.m_fEndAnimation;

            if (m_fCurrentFrame > m_oCurrentClip.m_fEndAnimation)
            {
                // Carries the overshoot into the loop: start 10, end 40 and current 41.5 give
                // 11.5.
                m_fCurrentFrame = m_oCurrentClip.m_fStartAnimation + (m_fCurrentFrame - m_oCurrentClip.m_fEndAnimation);
            }

            // Priority is a transition clip, then a wanted clip, then a manager-chosen clip once
            // the timer has run out and the current clip is not celebrating-or-idle. Each switch
            // goes through setAnimation, which resets the frame to the new clip's start and
            // overrides the wrap above.
            if (bIsAnimationFinished)
            {
                if (m_oWantedClipTransition != null)
                {
                    setAnimation(m_oWantedClipTransition, false);
                    m_oWantedClipTransition = null;
                }
                else if (m_oWantedClip != null)
                {
                    setAnimation(m_oWantedClip, false);
                    m_oWantedClip = null;
                }
                else if (m_oChangeAnimation.isFinished() && m_oCurrentClip.m_bCelebratingOrIdle == false)
                {
                    SceneSingleton<CrowdManager>.Instance.setAnotherAnimation(this, false);
                }
            }

            // Several updates can truncate to the same frame; those skip the material writes.
            int iCurrentFrame = (int)m_fCurrentFrame;
            if (iCurrentFrame == m_iLastFrame)
            {
                return;
            }

            m_iLastFrame = iCurrentFrame;

            m_oMaterial.SetVector(m_iDataD, m_oDataD[iCurrentFrame]);
            m_oMaterial.SetVector(m_iDataRGBA, m_oDataRGBA[iCurrentFrame]);
            m_oMaterial.SetVector(m_iDataHair, m_oDataHair[iCurrentFrame]);
            m_oMaterial.SetVector(m_iDataFace, m_oDataFace[iCurrentFrame]);
            m_oMaterial.SetVector(m_iDataFaceAlpha, m_oDataFaceAlpha[iCurrentFrame]);

            m_oMaterial.SetVector(m_iFull, m_oFull[iCurrentFrame]);
            m_oMaterial.SetVector(m_iFace, m_oFace[iCurrentFrame]);
            m_oMaterial.SetVector(m_iHairPlusFrame, m_oHairPlusFrame[iCurrentFrame]);
        }

        /// <summary>
        /// Starts _oClip at its start frame. With _bOffset it jumps ahead by m_Offset100 of the
        /// clip length: start 10, end 40 and offset 0.2 give frame 16, so crowd members don't move
        /// in step.
        /// </summary>
        public void setAnimation(CrowdManager.VertexClips _oClip, bool _bOffset = false)
        {
            m_oCurrentClip = _oClip;
            m_fCurrentFrame = m_oCurrentClip.m_fStartAnimation;
            if (_bOffset)
            {
                m_fCurrentFrame += m_Offset100 * Mathf.Abs(m_oCurrentClip.m_fEndAnimation - m_oCurrentClip.m_fStartAnimation);
            }
            
            m_oChangeAnimation.start(RandomUtils.range(SceneSingleton<CrowdManager>.Instance.m_vRandomTimerChangeAnimation), false);
        }

        /// <summary>
        /// Keeps at most one extra: any previous instance is destroyed before the new copy is
        /// parented under m_oAssetLink.
        /// </summary>
        public void addExtra(GameObject _oExtra)
        {
            if (m_oExtra != null)
            {
                GameObject.Destroy(m_oExtra);
            }
            m_oExtra = GameObject.Instantiate(_oExtra, m_oAssetLink);
        }

        public bool hasExtra()
        {
            return m_oExtra != null;
        }

        /// <summary>
        /// Expects an extra to exist (see hasExtra); each child renderer gets its own material
        /// instance with the _ColorTeam colour.
        /// </summary>
        public void setExtraColor(Color _oColor)
        {
            MeshRenderer[] aoRenderer = m_oExtra.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < aoRenderer.Length; i++)
            {
                aoRenderer[i].material.SetColor("_ColorTeam", _oColor);
            }
        }
    }
}
