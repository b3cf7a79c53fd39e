/*
 * Fills stadium seats with sprite-sheet crowd members, gives each a random look, drives their
 * vertex animation clips and mixes the crowd's audio. Awake builds the idle clip pool, then
 * startCrowds picks which general seats are occupied, binds a CrowdClips to every occupied or
 * fixed (table, local, visitor) member and colors them. The caller drives the rest. updateCrowds
 * ticks the animation and sound, startCelebrating and stopCelebrating pick new clips through the
 * transition tables, and startMatch starts the looping excitement beds. The component's enabled
 * flag, toggled by setCrowdsActive, gates ticking and sound playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace bounce
{
    
    //----------------------------------------------------------------------------
    public class CrowdManager : SceneSingleton<CrowdManager>
    {
        [SerializeField]
        private List<GameObject>    m_aoPrefabsCrowds;
        [SerializeField]
        private List<GameObject>    m_aoPrefabsCrowdsTeam;
        [SerializeField]
        private List<GameObject>    m_aoPrefabsCrowdsTable;
        [SerializeField]
        private Transform           m_oCrowdsParent;
        [SerializeField]
        private List<Material>      m_aoMaterials;
        /// <summary>
        /// Cached in Awake and read only by showOnlyMenuCrowds, which therefore must not run before
        /// Awake.
        /// </summary>
        private int                 m_iHeightParamID;
        /// <summary>
        /// Value written to the "_Height" shader float of every crowd material while the menu is
        /// shown; m_fLightHeightGameplay below is used otherwise.
        /// </summary>
        [SerializeField]
        private float               m_fLightHeightMenu = 1.0f;
        [SerializeField]
        private float               m_fLightHeightGameplay = 3.8f;

        /// <summary>
        /// Parallel to m_aoCrowds: spreadCrowds reads m_aoCrowdsSeats[i] for m_aoCrowds[i], so this
        /// list needs at least as many entries.
        /// </summary>
        [SerializeField]
        private List<Transform>     m_aoCrowdsSeats = new List<Transform>();
        [SerializeField]
        public List<GameObject>     m_aoCrowds = new List<GameObject>();
        [SerializeField]
        public List<GameObject>     m_aoCrowdsLocal = new List<GameObject>();
        [SerializeField]
        public List<GameObject>     m_aoCrowdsVisitor = new List<GameObject>();
        [SerializeField]
        public List<GameObject>     m_aoCrowdsTable = new List<GameObject>();
        /// <summary>
        /// Rebuilt by spreadCrowds with only the general crowd members that were switched on;
        /// setInitialAnimations binds clips from it.
        /// </summary>
        private List<GameObject>    m_aoCrowdsActive = new List<GameObject>();
        [SerializeField]
        private List<Transform>     m_aoCrowdsSeatsLocal;
        [SerializeField]
        private List<Transform>     m_aoCrowdsSeatsVisitor;
        [SerializeField]
        private List<Transform>     m_aoCrowdsSeatsTable;
        [SerializeField]
        private List<Transform>     m_aoCrowdsSeats_HideInGameplay;
        /// <summary>
        /// Switched on in the menu and off in gameplay by showOnlyMenuCrowds.
        /// </summary>
        [SerializeField]
        private List<CrowdClips>    m_aoCrowdsSeats_HideInGameplay_Clips;

        /// <summary>
        /// Name of the shader texture that setRandomBodyColors sets on each hair material.
        /// </summary>
        [SerializeField]
        public string m_sTextureParamRGBA       = "_SpriteSheetBodyRGBA";
        private int m_iTextureParamRGBA;
        [SerializeField]
        public string m_sParamColorSkin         = "_ColorSkin";
        [SerializeField]
        public string m_sParamColorShoes        = "_ColorShoes";
        [SerializeField]
        public string m_sParamColorHair         = "_ColorHair";
        private int m_iParamColorSkin;
        private int m_iParamColorShoes;
        private int m_iParamColorHair;
        [SerializeField]
        public List<Color>          m_acSkinColorsWhite     = new List<Color>();
        [SerializeField]
        public List<Color>          m_acSkinColorsBlack     = new List<Color>();
        [SerializeField]
        public List<Color>          m_acHairColorsWhite     = new List<Color>();
        [SerializeField]
        public List<Color>          m_acHairColorsBlack     = new List<Color>();
        [SerializeField]
        public List<Color>          m_acShirtColors         = new List<Color>();
        [SerializeField]
        public List<Color>          m_acPantsColors         = new List<Color>();
        [SerializeField]
        public List<Color>          m_acShoesColors         = new List<Color>();
        [SerializeField]
        public List<Color>          m_acShirtColorsTable    = new List<Color>();
        [SerializeField]
        public List<Texture>        m_aoHairsMaleWhite      = new List<Texture>();
        [SerializeField]
        public List<Texture>        m_aoHairsMaleBlack      = new List<Texture>();
        [SerializeField]
        public List<Texture>        m_aoHairsFemaleWhite    = new List<Texture>();
        [SerializeField]
        public List<Texture>        m_aoHairsFemaleBlack    = new List<Texture>();
        /// <summary>
        /// Chance, from 0 to 1, that one member draws its hair textures, skin colors and hair
        /// colors from the "Black" lists instead of the "White" ones.
        /// </summary>
        [SerializeField]
        public float                m_fBlackRatio           = 0.5f;
        
        /// <summary>
        /// General crowd clips, bound only for occupied seats; the three lists below hold the
        /// table, local and visitor clips.
        /// </summary>
        private List<CrowdClips>    m_aoCrowdClips = new List<CrowdClips>();
        private List<CrowdClips>    m_aoCrowdClips_Local = new List<CrowdClips>();
        private List<CrowdClips>    m_aoCrowdClips_Visitor = new List<CrowdClips>();
        private List<CrowdClips>    m_aoCrowdClips_Table = new List<CrowdClips>();



        [SerializeField]
        public float                m_fFramesPerSecond = 30.0f;
        /// <summary>
        /// Range from which each clip's playback speed multiplier is drawn in initClip.
        /// </summary>
        [SerializeField]
        private Vector2             m_vRandomVelocity = new Vector2(0.9f, 1.2f);
        [SerializeField]
        public Vector2              m_vRandomTimerChangeAnimation = new Vector2(10.0f, 20.0f);
        [SerializeField]
        public List<VertexClips>    m_aoCrowdAnimationClips = new List<VertexClips>();    // animations available
        [SerializeField]
        public List<Pair<string, string>>   m_aoDirectTransitions = new List<Pair<string, string>>();

        public enum eCrowdIntensity { Weak, Medium, Strong }

        /// <summary>
        /// One entry of the animation catalogue; m_iAnimationIndex is its row in every transition
        /// table.
        /// </summary>
        [System.Serializable]
        public class VertexClips
        {
            public string   m_sAnimationName;   // name of animations
            /// <summary>
            /// Used as the row index into m_aoTransitions and the four transition tables, so it
            /// must match the numbering used by those tables and by m_aoCrowdAnimationClips.
            /// </summary>
            public int      m_iAnimationIndex;

            public float    m_fStartAnimation;  // starting point to read the animation
            public float    m_fEndAnimation;    // ending point to read the animation

            /// <summary>
            /// A transition clip plays between two loops; setAnotherAnimation bases its choice on
            /// the wanted clip instead while one is playing.
            /// </summary>
            public bool     m_bTransition;      // is it a transition?
            public bool     m_bStandingOrSeated;
            /// <summary>
            /// setAnotherAnimation treats true as a celebrating clip and false as an idle clip.
            /// </summary>
            public bool     m_bCelebratingOrIdle;

            public string   m_sNameFrom;
            public string   m_sNameTo;

            //information read in code
            public int      m_iFrom;
            public int      m_iTo;
        }

        /// <summary>
        /// Per-texture UV data. setRandomBodyColors finds the entry whose m_sTextureName equals the
        /// chosen hair texture's name and passes its old and new UV lists to CrowdClips.setData.
        /// </summary>
        [System.Serializable]
        public class FrameInfo
        {
            public string m_sTextureName;
            public List<Vector4> m_aoFrames = new List<Vector4>();
            public List<Vector4> m_aoUVOld = new List<Vector4>();
            public List<Vector4> m_aoUVNew = new List<Vector4>();
            public FrameInfo()
            { }

            public FrameInfo(string _sName, List<Vector4> _oData)
            {
                m_sTextureName = _sName;
                m_aoFrames = _oData;
            }
        }


        [SerializeField]
        public List<FrameInfo>          m_aoFramesInfo = new List<FrameInfo>();

        /// <summary>
        /// A list of candidate clip indices, read round-robin from m_aiListShuffle; m_aiList is
        /// also used on its own as a lookup row in m_aoTransitions.
        /// </summary>
        [Serializable]
        public class ListInt
        {
            public List<int>    m_aiList = new List<int>();
            public List<int>    m_aiListShuffle = new List<int>();

            private int         m_iCurrentIndex;

            /// <summary>
            /// Returns -1 when there are no candidates; setAnotherAnimation then leaves the clip
            /// unchanged.
            /// </summary>
            public int getNextElement()
            {
                if (m_aiListShuffle.Count == 0)
                {
                    return -1;
                }

                // The index is advanced before reading, so starting from 0 with three entries the
                // calls return [1], [2], [0], [1]; with one entry they always return [0].
                m_iCurrentIndex = (m_iCurrentIndex + 1) % m_aiListShuffle.Count;
                return m_aiListShuffle[m_iCurrentIndex];
            }
        }

        /// <summary>
        /// Seconds left in the current celebration; any value of zero or less means no countdown is
        /// running.
        /// </summary>
        private float m_fCelebrateDuringSeconds = -1;

        /// <summary>
        /// Indexed as [from clip].m_aiList[to clip]. It gives the index of the transition clip to
        /// play between two loops, or -1 to switch directly.
        /// </summary>
        [SerializeField]
        private List<ListInt> m_aoTransitions = new List<ListInt>();
        /// <summary>
        /// The next four tables list, per current clip index, which clips may follow for idle to
        /// idle, idle to celebrate, celebrate to idle, and for seated members.
        /// </summary>
        [SerializeField]
        private List<ListInt> m_aoTransitionsIdleToIdle = new List<ListInt>();
        [SerializeField]
        private List<ListInt> m_aoTransitionsIdleToCelebrate = new List<ListInt>();
        [SerializeField]
        private List<ListInt> m_aoTransitionsCelebrateToIdle = new List<ListInt>();

        [SerializeField]
        private List<ListInt> m_aoTransitionsIdleToIdleSeated = new List<ListInt>();

        /// <summary>
        /// Built in initializeAnimationData; initClip picks every starting clip from here.
        /// </summary>
        private List<VertexClips> m_aoAnimationsIdleSeated = new List<VertexClips>();

        /// <summary>
        /// Range from which spreadCrowds draws the chance that each general seat is occupied.
        /// </summary>
        [SerializeField]
        private Vector2             m_vCrowdFilledPercentage = new Vector2(0.6f, 0.7f);
        /// <summary>
        /// Range from which setTeams draws the chance that an occupied member wears the local
        /// team's color.
        /// </summary>
        [SerializeField]
        private Vector2             m_vfLocalColorsRatio = new Vector2(0.4f, 0.6f);
        
        /// <summary>
        /// Range from which startCelebrating draws the chance that each general member joins a
        /// celebration.
        /// </summary>
        [SerializeField]
        private Vector2             m_vfCelebrateRatio = new Vector2(0.6f, 0.8f);
        /// <summary>
        /// Default celebration length in seconds, drawn when startCelebrating gets no explicit
        /// time.
        /// </summary>
        [SerializeField]
        private Vector2             m_vfCelebrateDuration = new Vector2(3, 5);
        [SerializeField]
        private List<GameObject>    m_aoPosters = new List<GameObject>();
        [SerializeField]
        private List<GameObject>    m_aoApplauders = new List<GameObject>();
        [SerializeField]
        private List<GameObject>    m_aoFoamHands = new List<GameObject>();
        /// <summary>
        /// Chance that a member under m_oExtrasSeats holds an extra; spreadCrowds splits it into
        /// three equal bands, one per extra type.
        /// </summary>
        [SerializeField]
        private float               m_fExtrasRatio = 0.05f;

        //----------------------------------------------------------------------------
        public override void Awake()
        {
            // The idle clip pool must exist before startCrowds, because initClip draws each
            // starting animation from it.
            base.Awake();
            initializeAnimationData();
            

            // Seats, clips and colors are all set up here, once per scene load.
            startCrowds();
            // These IDs are cached after startCrowds; the setup steps address shader properties by
            // name instead.
            m_iHeightParamID = Shader.PropertyToID("_Height");
            m_iTextureParamRGBA = Shader.PropertyToID(m_sTextureParamRGBA);
            m_iParamColorSkin = Shader.PropertyToID(m_sParamColorSkin);
            m_iParamColorShoes = Shader.PropertyToID(m_sParamColorShoes);
            m_iParamColorHair = Shader.PropertyToID(m_sParamColorHair);
        }

        //----------------------------------------------------------------------------
        public void startMatch() 
        {
            // A disabled manager skips starting the looping excitement sounds.
            if (!enabled)
            {
                return;
            }

            startSounds();

        }

        //----------------------------------------------------------------------------
        public void setCrowdsActive(bool _bActive)
        {
            // Hides or shows every crowd object and also gates updateCrowds, startMatch and the
            // play methods through enabled.
            m_oCrowdsParent.gameObject.SetActive(_bActive);
            enabled = _bActive;
        }

        //----------------------------------------------------------------------------
        public void updateCrowds()
        {
            // Not a Unity message, so the animation and sound tick only when a caller invokes
            // this, using Time.deltaTime for the celebration countdown.
            if (!enabled)
            {
                return;
            }

            updateAnimation();
            updateSound();
        }

        //----------------------------------------------------------------------------
        private void startCrowds()
        {
            // Order matters: seats must be switched on before clips are bound, because
            // initializeColors and setTeams only touch active members.
            spreadCrowds();
            setInitialAnimations();
            initializeColors();

            m_oCrowdsParent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each Renderer.material access makes or reuses a per-renderer material instance, so the
        /// height is set per member, including inactive ones, because children are searched with
        /// includeInactive.
        /// </summary>
        public void showOnlyMenuCrowds(bool _bValue)
        {
            for (int i = 0; i < m_aoCrowdClips_Table.Count; i++)
            {
                m_aoCrowdClips_Table[i].GetComponentInChildren<Renderer>(true).material.SetFloat(m_iHeightParamID, _bValue ? m_fLightHeightMenu : m_fLightHeightGameplay);
            }
            for (int i = 0; i < m_aoCrowdClips_Local.Count; i++)
            {
                m_aoCrowdClips_Local[i].GetComponentInChildren<Renderer>(true).material.SetFloat(m_iHeightParamID, _bValue ? m_fLightHeightMenu : m_fLightHeightGameplay);
            }
            for (int i = 0; i < m_aoCrowdClips_Visitor.Count; i++)
            {
                m_aoCrowdClips_Visitor[i].GetComponentInChildren<Renderer>(true).material.SetFloat(m_iHeightParamID, _bValue ? m_fLightHeightMenu : m_fLightHeightGameplay);
            }
            for (int i = 0; i < m_aoCrowds.Count; i++)
            {
                m_aoCrowds[i].GetComponentInChildren<Renderer>(true).material.SetFloat(m_iHeightParamID, _bValue ? m_fLightHeightMenu : m_fLightHeightGameplay);
            }

            // Hide-in-gameplay members are visible only while the menu crowds are shown.
            if (_bValue)
            {
                for (int i = 0; i < m_aoCrowdsSeats_HideInGameplay_Clips.Count; i++)
                {
                    m_aoCrowdsSeats_HideInGameplay_Clips[i].gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < m_aoCrowdsSeats_HideInGameplay_Clips.Count; i++)
                {
                    m_aoCrowdsSeats_HideInGameplay_Clips[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Decides per general seat whether it is occupied, and may give occupied members an extra
        /// prop.
        /// </summary>
        private void spreadCrowds()
        {
            m_aoCrowdsActive.Clear();

            // A single draw is shared by every seat and serves as the chance that each seat is
            // filled; with the default range about 60 to 70 percent are occupied.
            float percentageEmpty = RandomUtils.range(m_vCrowdFilledPercentage);

            for (int i = 0; i < m_aoCrowds.Count; i++)
            {
                // Seats on the layer the gameplay camera ignores are always left empty.
                if (RandomUtils.value() <= percentageEmpty && m_aoCrowdsSeats[i].gameObject.layer != LayerManager.ms_iLayerIgnoreGameplayCamera)
                {
                    m_aoCrowds[i].SetActive(true);
                    m_aoCrowdsActive.Add(m_aoCrowds[i]);

                    float prob = RandomUtils.value();
                    // One draw both decides whether an extra appears and which kind. With ratio
                    // 0.05, below 0.0165 gives an applauder, below 0.033 a poster, and below 0.05
                    // a foam hand.
                    if (m_aoCrowds[i].transform.IsChildOf(m_oExtrasSeats) && prob < m_fExtrasRatio)
                    {
                        if (prob < m_fExtrasRatio * 0.33f)
                        {
                            m_aoCrowds[i].GetComponentInChildren<CrowdClips>().addExtra(RandomUtils.getRandomElement(m_aoApplauders));
                        }
                        else if (prob < m_fExtrasRatio * 0.66f)
                        {
                            m_aoCrowds[i].GetComponentInChildren<CrowdClips>().addExtra(RandomUtils.getRandomElement(m_aoPosters));
                        }
                        else
                        {
                            m_aoCrowds[i].GetComponentInChildren<CrowdClips>().addExtra(RandomUtils.getRandomElement(m_aoFoamHands));
                        }
                    }
                }
                else
                {
                    m_aoCrowds[i].SetActive(false);
                }

            }        
        }

        /// <summary>
        /// Only members active at this point get colors; table members use the separate table shirt
        /// palette.
        /// </summary>
        private void initializeColors()
        {
            for (int i = 0; i < m_aoCrowds.Count; i++)
            {
                if(m_aoCrowds[i].activeSelf)
                {
                    setRandomBodyColors(m_aoCrowds[i]);
                    setRandomClothingColors(m_aoCrowds[i], false);
                }
            }
            for (int i = 0; i < m_aoCrowdsLocal.Count; i++)
            {
                if (m_aoCrowdsLocal[i].activeSelf)
                {
                    setRandomBodyColors(m_aoCrowdsLocal[i]);
                    setRandomClothingColors(m_aoCrowdsLocal[i], false);
                }
            }
            for (int i = 0; i < m_aoCrowdsVisitor.Count; i++)
            {
                if (m_aoCrowdsVisitor[i].activeSelf)
                {
                    setRandomBodyColors(m_aoCrowdsVisitor[i]);
                    setRandomClothingColors(m_aoCrowdsVisitor[i], false);
                }
            }
            for (int i = 0; i < m_aoCrowdsTable.Count; i++)
            {
                if (m_aoCrowdsTable[i].activeSelf)
                {
                    setRandomBodyColors(m_aoCrowdsTable[i]);
                    setRandomClothingColors(m_aoCrowdsTable[i], true);
                }
            }

        }

        /// <summary>
        /// m_bMaleOrFemale true selects the male hair lists. One skin draw keeps the hair texture,
        /// skin color and hair color from the same set.
        /// </summary>
        private void setRandomBodyColors(GameObject _oGo)
        {
            CrowdClips clips = _oGo.GetComponentInChildren<CrowdClips>();

            bool bBlack = RandomUtils.value() < m_fBlackRatio;

            List<Texture> aoListD = clips.m_bMaleOrFemale ? (bBlack ? m_aoHairsMaleBlack : m_aoHairsMaleWhite) : (bBlack ? m_aoHairsFemaleBlack : m_aoHairsFemaleWhite);
            int iHairIndex = RandomUtils.getRandomIndex(aoListD);

            // First throws if no FrameInfo is named after the chosen texture, so every hair
            // texture needs a matching entry in m_aoFramesInfo.
            clips.setData(m_aoFramesInfo.First(oData => oData.m_sTextureName == aoListD[iHairIndex].name).m_aoUVOld, 
                          m_aoFramesInfo.First(oData => oData.m_sTextureName == aoListD[iHairIndex].name).m_aoUVNew);

            // The hair texture goes on the hair renderer's material, while skin, shoes and hair
            // colors go on the body material.
            clips.m_oHair.material.SetTexture(m_sTextureParamRGBA, aoListD[iHairIndex]);

            Color acTempSkin = RandomUtils.getRandomElement(bBlack ? m_acSkinColorsBlack : m_acSkinColorsWhite);
            Color acTempShoes = RandomUtils.getRandomElement(m_acShoesColors);
            Color acTempHair = RandomUtils.getRandomElement(bBlack ? m_acHairColorsBlack : m_acHairColorsWhite);

            clips.m_oMaterial.SetColor(m_sParamColorSkin, acTempSkin);
            clips.m_oMaterial.SetColor(m_sParamColorShoes, acTempShoes);
            clips.m_oMaterial.SetColor(m_sParamColorHair, acTempHair);
        }

        /// <summary>
        /// Shirt and pants are drawn independently, each from its own palette.
        /// </summary>
        private void setRandomClothingColors(GameObject _oGo, bool _bTable)
        {
            Color acTempShirt = RandomUtils.getRandomElement(_bTable ? m_acShirtColorsTable : m_acShirtColors);
            Color acTempPants = RandomUtils.getRandomElement(m_acPantsColors);

            setClothingColors(_oGo, acTempShirt, acTempPants);
        }

        /// <summary>
        /// Each active general member has the chance to wear the local team's button color on both
        /// shirt and pants. Every active member with an extra has the extra tinted to that color,
        /// whatever the draw gives. Table, local and visitor members are left unchanged.
        /// </summary>
        public void setTeams(BasketTeam _oLocal, BasketTeam _oVisitor)
        {   
            float localColorsRatio = RandomUtils.range(m_vfLocalColorsRatio);
            for (int i = 0; i < m_aoCrowdClips.Count; i++)
            {
                if (m_aoCrowdClips[i].isActiveAndEnabled)
                {
                    if (RandomUtils.value() < localColorsRatio)
                    {
                        setClothingColors(m_aoCrowdClips[i], _oLocal.m_oButtonColor, _oLocal.m_oButtonColor);
                    }

                    if (m_aoCrowdClips[i].hasExtra())
                    {
                        m_aoCrowdClips[i].setExtraColor(_oLocal.m_oButtonColor);
                    }
                }
            }
        }
        
        private void setClothingColors(GameObject _oGo, Color _oShirtColor, Color _oPantsColor)
        {
            setClothingColors(_oGo.GetComponentInChildren<CrowdClips>(), _oShirtColor, _oPantsColor);
        }

        /// <summary>
        /// Shirt and pants are addressed by literal property names, unlike the other colors, whose
        /// names are serialized fields.
        /// </summary>
        private void setClothingColors(CrowdClips _oClip, Color _oShirtColor, Color _oPantsColor)
        {
            _oClip.m_oMaterial.SetColor("_ColorShirt", _oShirtColor);
            _oClip.m_oMaterial.SetColor("_ColorPants", _oPantsColor);
        }

        /// <summary>
        /// Ends a running celebration when its countdown crosses zero, then advances every clip by
        /// one step.
        /// </summary>
        private void updateAnimation()
        {
            // The countdown starts at -1, so stopCelebrating runs once per celebration and never
            // before the first one.
            if (m_fCelebrateDuringSeconds > 0)
            {
                m_fCelebrateDuringSeconds -= Time.deltaTime;
                if (m_fCelebrateDuringSeconds <= 0)
                {
                    stopCelebrating();
                }
            }

            // General members on empty seats are inactive and are skipped; the fixed lists are
            // updated unconditionally.
            for (int i = 0; i < m_aoCrowdClips.Count; i++)
            {
                if(m_aoCrowdClips[i].isActiveAndEnabled)
                {
                    m_aoCrowdClips[i].updateClip();
                }
            }

            for(int i = 0; i < m_aoCrowdClips_Local.Count; i++)
            {
                m_aoCrowdClips_Local[i].updateClip();
            }
            for (int i = 0; i < m_aoCrowdClips_Visitor.Count; i++)
            {
                m_aoCrowdClips_Visitor[i].updateClip();
            }
            for (int i = 0; i < m_aoCrowdClips_Table.Count; i++)
            {
                m_aoCrowdClips_Table[i].updateClip();
            }
        }

        /// <summary>
        /// Collects every non-transition clip whose celebrating flag is false, for use as starting
        /// animations.
        /// </summary>
        private void initializeAnimationData()
        {
            m_aoAnimationsIdleSeated = m_aoCrowdAnimationClips.Where(oClip => !oClip.m_bTransition && !oClip.m_bCelebratingOrIdle).ToList();
        }

        private void setInitialAnimations()
        {
            // Only the general list is cleared; the other three are appended to, so a second call
            // would hold each of their clips twice.
            m_aoCrowdClips.Clear();

            for (int i = 0; i < m_aoCrowdsActive.Count; i++)
            {
                m_aoCrowdClips.Add(initClip(m_aoCrowdsActive[i]));
            }
            for (int i = 0; i < m_aoCrowdsTable.Count; i++)
            {
                // Table members are marked seated, so setAnotherAnimation uses the seated table
                // for them.
                m_aoCrowdClips_Table.Add(initClip(m_aoCrowdsTable[i], true));
            }
            for (int i = 0; i < m_aoCrowdsLocal.Count; i++)
            {
                m_aoCrowdClips_Local.Add(initClip(m_aoCrowdsLocal[i]));
            }
            for (int i = 0; i < m_aoCrowdsVisitor.Count; i++)
            {
                m_aoCrowdClips_Visitor.Add(initClip(m_aoCrowdsVisitor[i]));
            }
        }

        /// <summary>
        /// Binds the CrowdClips under the object, randomizes its speed and phase, and starts it on
        /// a random idle clip.
        /// </summary>
        private CrowdClips initClip(GameObject _oGo, bool _bSeated= false)
        {
            CrowdClips clip = _oGo.GetComponentInChildren<CrowdClips>();
            clip.initialize(_bSeated);

            clip.m_fVelocity = RandomUtils.range(m_vRandomVelocity);

            // Random phase from 0 to 1, so members sharing a clip do not move in step.
            clip.m_Offset100 = RandomUtils.value();

            List<VertexClips> aoTemp = m_aoAnimationsIdleSeated;

            // Throws if the idle pool is empty.
            clip.setAnimation(RandomUtils.getRandomElement<VertexClips>(aoTemp), true);
            return clip;
        }

        /// <summary>
        /// Plays the cheering sound, then starts a countdown after which updateAnimation calls
        /// stopCelebrating.
        /// </summary>
        public void startCelebrating(bool _bLocalOrVisitor, float _fTimeCelebrate = -1 )
        {
            playCheering();
            // -1 is the sentinel for "draw a duration", so passing -1 explicitly also gives a
            // random length between 3 and 5 seconds by default.
            if (_fTimeCelebrate == -1)
            {
                _fTimeCelebrate = RandomUtils.range(m_vfCelebrateDuration);
            }

            m_fCelebrateDuringSeconds = _fTimeCelebrate;

            // One draw is shared by the whole general crowd; with the default range 60 to 80
            // percent of active members celebrate.
            float prob = RandomUtils.range(m_vfCelebrateRatio);


            for (int i = 0; i < m_aoCrowdClips.Count; i++)
            {
                if (m_aoCrowdClips[i].isActiveAndEnabled && RandomUtils.value() < prob)
                {
                    setAnotherAnimation(m_aoCrowdClips[i], true);
                }
            }
            
            // Every member of the side named by the flag celebrates: local when true, visitor when
            // false. Table members never do.
            if(_bLocalOrVisitor)
            {
                for (int i = 0; i < m_aoCrowdClips_Local.Count; i++)
                {
                    setAnotherAnimation(m_aoCrowdClips_Local[i], true);
                }
            }
            else
            {
                for (int i = 0; i < m_aoCrowdClips_Visitor.Count; i++)
                {
                    setAnotherAnimation(m_aoCrowdClips_Visitor[i], true);
                }
            }
        }
        
        /// <summary>
        /// Also runs for members that never started celebrating; since their clip is idle, they
        /// take the idle to idle table and change clip anyway.
        /// </summary>
        public void stopCelebrating()
        {
            for (int i = 0; i < m_aoCrowdClips.Count; i++)
            {
                if (m_aoCrowdClips[i].isActiveAndEnabled)
                {
                    setAnotherAnimation(m_aoCrowdClips[i], false);
                }
            }

            for (int i = 0; i < m_aoCrowdClips_Local.Count; i++)
            {
                setAnotherAnimation(m_aoCrowdClips_Local[i], false);
            }

            for (int i = 0; i < m_aoCrowdClips_Visitor.Count; i++)
            {
                setAnotherAnimation(m_aoCrowdClips_Visitor[i], false);
            }
        }

        /// <summary>
        /// Picks the next loop and the transition clip that leads to it, but only sets them as
        /// wanted; the clip performs the switch.
        /// </summary>
        public void setAnotherAnimation(CrowdClips _oClip, bool _bCelebrate) 
        {   
            CrowdManager.VertexClips oCurrent = _oClip.m_oCurrentClip;

            // During a transition the choice is based on its target clip, so the next loop follows
            // on from where the member is heading.
            if (oCurrent.m_bTransition)
            {
                oCurrent = _oClip.m_oWantedClip;
            }

            int iCurrentClip = oCurrent.m_iAnimationIndex;

            int iNewIndex = -1;

            // Seated members always use the seated table, whether or not a celebration is
            // requested.
            if (_oClip.m_bSeated)
            {
                iNewIndex = m_aoTransitionsIdleToIdleSeated[iCurrentClip].getNextElement();
            }
            else if (!oCurrent.m_bCelebratingOrIdle && !_bCelebrate)
            {
                // The remaining branches combine the current clip's celebrating flag with the
                // request: idle to idle, idle to celebrate, or celebrate to idle. A celebrating
                // member asked to celebrate again gets no change.
                iNewIndex = m_aoTransitionsIdleToIdle[iCurrentClip].getNextElement();
            }
            else if (!oCurrent.m_bCelebratingOrIdle & _bCelebrate)
            {
                iNewIndex = m_aoTransitionsIdleToCelebrate[iCurrentClip].getNextElement();
            }
            else if (oCurrent.m_bCelebratingOrIdle && !_bCelebrate)
            {
                iNewIndex = m_aoTransitionsCelebrateToIdle[iCurrentClip].getNextElement();
            }
           
            // -1 comes from an empty candidate list or no matching branch, and the member keeps
            // its current animation.
            if(iNewIndex != -1)
            {
                _oClip.m_oWantedClip = m_aoCrowdAnimationClips[iNewIndex];

                // -1 in the transition table means a direct switch with no transition clip.
                if(m_aoTransitions[iCurrentClip].m_aiList[iNewIndex] == -1)
                {
                    _oClip.m_oWantedClipTransition = null;
                }
                else
                {
                    _oClip.m_oWantedClipTransition = m_aoCrowdAnimationClips[m_aoTransitions[iCurrentClip].m_aiList[iNewIndex]];
                }
            }
        }
        
        //----------------------------------------------------------------------------
        [SerializeField]
        private Transform               m_oExtrasSeats;
        /// <summary>
        /// Parallel to m_aoExcitementGroups: clip i is played into group i, so the groups array
        /// must be at least as long.
        /// </summary>
        public AudioClip[]              m_aoExcitementClips;
        public AudioMixerGroup[]        m_aoExcitementGroups;
        public AudioMixerGroup          m_oCheeringGroup;
        public AudioMixerGroup          m_oFrustrationGroup;
        public AudioMixerGroup          m_oGoalGroup;
        public AudioMixerGroup          m_oRandomGroup;
        public AudioMixer               m_oCrowdMixer;

        /// <summary>
        /// Ordered from calm to most excited; both playExcitement and updateSound map an intensity
        /// onto equal bands of this array.
        /// </summary>
        public AudioMixerSnapshot[]     m_aoExcitementSnapshots;
        public AudioMixerSnapshot       m_oExcitementRiseSnapshot;


        /// <summary>
        /// Starting intensity, from 0 to 1, passed to playExcitement when the match starts.
        /// </summary>
        public float                    m_fGameExcitement = 0.5f;

        public float                    m_fSnapshotFadeInTime = 0.4f;
        public float                    m_fSnapshotWowLength = 2.0f;
        public float                    m_fSnapshotWowAddedIntensity = 0.4f;
        public float                    m_fSnapshotCheeringAddedIntensity = 0.4f;

        public float                    m_fIntensitySnapshotFadeInTime = 2.0f;

        public SoundUnit                m_oCheering;
        public SoundUnit                m_oExcitement;
        public SoundUnit                m_oFrustration;
        public SoundUnit                m_oGoal;
        public SoundUnit                m_oRandom;

        /// <summary>
        /// Initialized in startSounds; each time it fires, updateSound plays a random crowd sound.
        /// </summary>
        public RangedTimer              m_oRandomTimer;

        /// <summary>
        /// Smooths the distance-based excitement volume in decibels before it is written to the
        /// mixer.
        /// </summary>
        public SmoothFloat              m_oSmoothVolume;

        public Vector2                  m_vExcitementVolumeRange;
        /// <summary>
        /// Ball distance range that is mapped onto m_vExcitementVolumeRange by updateSound.
        /// </summary>
        public Vector2                  m_vDistanceExcitementVolumeRange;

        /// <summary>
        /// Sets how often updateSound recomputes the excitement snapshot from score and match
        /// state.
        /// </summary>
        public SimpleTimer              m_oUpdateExcitementIntensity;

        public Vector2                  m_vGoalsDifferenceRange;
        public Vector2                  m_vGoalsExcitementIntensityRange;
        public Vector2                  m_vTimeExcitementIntensityRange;

        //----------------------------------------------------------------------------
        private void startSounds()
        {
            // Starts every excitement bed routed to its own group, then picks the starting
            // snapshot.
            m_oRandomTimer.initialize();
            for (int i = 0; i < m_aoExcitementClips.Length; i++)
            {
                SceneSingleton<AudioManager>.Instance.playAudioClip(m_aoExcitementClips[i], 1.0f, true, 1.0f, m_aoExcitementGroups[i], true);
            }
            
            playExcitement(m_fGameExcitement);
        }

        /// <summary>
        /// Splits 0 to 1 into one band per snapshot. With 4 snapshots the band is 0.25, so 0.5
        /// gives index 2 and 1.0 gives 4, clamped to 3.
        /// </summary>
        private void playExcitement(float _fIntensity)
        {
            if (!enabled)
            {
                return;
            }

            _fIntensity = Mathf.Clamp01(_fIntensity);

            float fSnapshotRange = 1.0f / m_aoExcitementSnapshots.Length;

            int index = (int)(_fIntensity / fSnapshotRange);
            if (index >= m_aoExcitementSnapshots.Length)
            {
                index = m_aoExcitementSnapshots.Length - 1;
            }
            
            m_aoExcitementSnapshots[index].TransitionTo(m_fSnapshotFadeInTime);
        }

        private void playCheering()
        {
            if (!enabled)
            {
                return;
            }

            // The mixer group is assigned to the value returned by play, after the sound has
            // started.
            m_oCheering.play().outputAudioMixerGroup = m_oCheeringGroup;
        }

        private void playRandom()
        {
            // The random sound is optional; a missing SoundUnit is skipped.
            if (!enabled || m_oRandom == null)
            {
                return;
            }

            m_oRandom.play().outputAudioMixerGroup = m_oRandomGroup;
        }

        private void playGoal()
        {   
            if (!enabled)
            {
                return;
            }

            m_oGoal.play().outputAudioMixerGroup = m_oGoalGroup;
        }

        private void playFrustration()
        {
            if (!enabled)
            {
                return;
            }
        
            m_oFrustration.play().outputAudioMixerGroup = m_oFrustrationGroup;
        }

        /// <summary>
        /// Does nothing until the match has started. After that it adjusts the excitement volume
        /// every tick and the excitement snapshot on a timer.
        /// </summary>
        private void updateSound()
        {
            if (!GameplayManager.Instance.isMatchStarted())
            {
                return;
            }

            if (m_oRandomTimer.update())
            {
                playRandom();
            }

            // Only the ball's x coordinate counts, as an absolute value, so positions mirrored
            // across x = 0 give the same volume.
            float fBallDistance = Mathf.Abs(GameUtils.ms_oBall.m_vPosXZ.x);
            float fPercentageDistance = UnityUtils.applyPercentage01Progress(m_vDistanceExcitementVolumeRange.x, m_vDistanceExcitementVolumeRange.y, fBallDistance, m_vExcitementVolumeRange.x, m_vExcitementVolumeRange.y);
            // Converts a linear gain to decibels as 20 times log10. For example 1.0 gives 0 dB and
            // 0.5 about -6 dB; a gain of 0 gives negative infinity, so the volume range should
            // stay above 0.
            fPercentageDistance = Mathf.Log10(fPercentageDistance) * 20;
            m_oSmoothVolume.update(fPercentageDistance);

            // "ExcitementVol" must be an exposed parameter on m_oCrowdMixer; the SmoothFloat is
            // passed where SetFloat expects a float.
            m_oCrowdMixer.SetFloat("ExcitementVol", m_oSmoothVolume);

            if (m_oUpdateExcitementIntensity.updateTimer())
            {
                // Only the first two teams are compared, and a lead by either side counts the
                // same.
                int iScoreDiference = Mathf.Abs(GameplayManager.Instance.m_aoTeams[0].m_iScore - GameplayManager.Instance.m_aoTeams[1].m_iScore);
                float fScoreDiferencePerc = UnityUtils.applyPercentage01Progress(m_vGoalsDifferenceRange.x, m_vGoalsDifferenceRange.y, iScoreDiference, m_vGoalsExcitementIntensityRange.x, m_vGoalsExcitementIntensityRange.y);
                float fMatchStatePerc = GameplayManager.Instance.m_oMatchState.getExcitementPercentage();

                // Unlike playExcitement, this value is on a 0 to 100 scale: the score part plus
                // the match state's share of the time range.
                float fPercentage = fScoreDiferencePerc + UnityUtils.range(m_vTimeExcitementIntensityRange, fMatchStatePerc);
                float fSnapshotRange = 100.0f / m_aoExcitementSnapshots.Length;

                // With 4 snapshots each band is 25, so 60 gives index 2. The clamp keeps sums
                // below 0 or above 100 on the first or last snapshot.
                int index = Mathf.FloorToInt(fPercentage / fSnapshotRange);
                index = Mathf.Clamp(index, 0, m_aoExcitementSnapshots.Length - 1);

                m_aoExcitementSnapshots[index].TransitionTo(m_fIntensitySnapshotFadeInTime);
            } 
        }
    }
}
