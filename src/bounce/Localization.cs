using RTLTMPro;
using Rewired.Integration.UnityUI;
using Sirenix.OdinInspector;
using Steamworks;
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Text=UnityEngine.UI.Text;
using Gridly;
using Gridly.Internal;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace bounce
{
    [ExecuteAlways]
    public class BasicLocalize : MonoBehaviour
    {
        public string m_sCategory = "";
        public string m_sTerm = "";

        public bool m_params = false;
        public bool m_bSplitInLines = false;

        //-------------------------------------------
        void Start()
        {

        }

        //-------------------------------------------
        void Awake()
        {
            refresh();

            Project.singleton.m_oOnLanguageChanged.AddListener(refresh);
        }

        //-------------------------------------------
        void OnDestroy()
        {
            Project.singleton.m_oOnLanguageChanged.RemoveListener(refresh);
        }

        //-------------------------------------------  
        public void refresh()
        {
            if (enabled)
            {
                setText(getText(), false);

            }
        }

        //-------------------------------------------------------------------
        public string getText()
        {
            return Localization.getTranslation(m_sCategory, m_sTerm, m_params, m_bSplitInLines);
        }

        //-------------------------------------------------------------------
        public void setText(string _sText, bool setDirty = false)
        {
            if(gameObject.GetComponent<RTLTextMeshPro>())
            {
                RTLTextMeshPro oText = gameObject.GetComponent<RTLTextMeshPro>();

                oText.text = _sText;
                oText.UpdateText();

            }
            else if (gameObject.GetComponent<TMP_Text>())
            {
                gameObject.GetComponent<TMP_Text>().text = _sText;
            }
            else if(gameObject.GetComponent<TextMesh>())
            {
                gameObject.GetComponent<TextMesh>().text = _sText;
            }
            else if(gameObject.GetComponent<Text>())
            {
                gameObject.GetComponent<Text>().text = _sText;
            }
        }

        //-------------------------------------------
        ValueDropdownList<string> getCategories()
        {
            ValueDropdownList<string> aoCategories = new ValueDropdownList<string>();

            Gridly.Internal.Grid oGridContent = Project.singleton.grids[0];

            List<string> asCategories = new List<string>();

            for (int c = 0; c < oGridContent.records.Count; ++c)
            {
                asCategories.addIfNotContains(oGridContent.records[c].pathTag);
            }

            asCategories.Sort();

            for (int i = 0; i < asCategories.Count; ++i)
            {
                aoCategories.Add(asCategories[i]);
            }

            return aoCategories;
        }

        //-------------------------------------------
        ValueDropdownList<string> getKeys()
        {
            ValueDropdownList<string> aoKeys = new ValueDropdownList<string>();

            Gridly.Internal.Grid oGridContent = Project.singleton.grids[0];

            if (oGridContent != null)
            {
                for (int c = 0; c < oGridContent.records.Count; ++c)
                {
                    if (oGridContent.records[c].pathTag.Equals(m_sCategory))
                        aoKeys.Add(oGridContent.records[c].recordID);
                }
            }

            return aoKeys;
        }
    }

    //-------------------------------------------
    public class Localization : SceneSingleton<Localization>
    {
        private static Dictionary<string, string> m_dGlobalValues = new Dictionary<string, string>();

        [Serializable]
        public class LanguageNames
        {
            public string m_sGridlyName;

            public string m_sCategory;
            public string m_sKey;
        }

        public List<LanguageNames> m_aoLanguages;

        [SerializeField] TMP_FontAsset m_oMainFont;

        [SerializeField] List<TMP_FontAsset> m_aoChineseTraditional;
        [SerializeField] List<TMP_FontAsset> m_aoChineseSimplified;
        [SerializeField] List<TMP_FontAsset> m_aoJapanese;

        [Header("Sprite Assets")]
        [SerializeField] TMP_SpriteAsset m_oSpriteAsset;
        [SerializeField] TMP_SpriteAsset m_oGamepad;
        [SerializeField] TMP_SpriteAsset m_oKeyboard;
        bool m_bUsingKeyboard;

        [SerializeField] TMP_SpriteAsset m_oSpriteAssetSwitchPro;
        [SerializeField] TMP_SpriteAsset m_oSpriteAssetGameCore;
        [SerializeField] TMP_SpriteAsset m_oSpriteAssetPS5;
        [SerializeField] TMP_SpriteAsset m_oSpriteAssetPS4;
        [SerializeField] TMP_SpriteAsset m_oPS4Cross;
        [SerializeField] TMP_SpriteAsset m_oPS4Circle;
        bool m_bUpdate;

        public List<Material> m_aoMaterials = new List<Material>();

        //-------------------------------------------------------------------
        public override void Awake()
        {
            base.Awake();

            m_bUsingKeyboard = false;
            Instance.m_oSpriteAsset.fallbackSpriteAssets[0] = Instance.getCurrentJoystick();
            Instance.m_oSpriteAsset.fallbackSpriteAssets[1] = Instance.m_oKeyboard;

            EventManager.Instance.StartListening("PlayerJoined", onPlayerJoined);

            Gridly.Project.singleton.m_oOnLanguageChanged.RemoveListener(languageChanged);
            Gridly.Project.singleton.m_oOnLanguageChanged.AddListener(languageChanged);

            FindAnyObjectByType<RewiredStandaloneInputModule>();
        }

        //-------------------------------------------
        void OnDestroy()
        {
            EventManager.Instance.StopListening("PlayerJoined", onPlayerJoined);
        }

        //-------------------------------------------
        void onPlayerJoined()
        {
            Debug.Log("onPlayerJoined");
            m_bUpdate = true;
        }

        //-------------------------------------------
        void Update()
        {
            if(m_bUpdate)
            {
                if(!m_bUsingKeyboard)
                {
                    m_oSpriteAsset.fallbackSpriteAssets[0] = getCurrentJoystick();
                    m_oSpriteAsset.fallbackSpriteAssets[1] = m_oKeyboard;
                }
                m_bUpdate = false;
            }
        }

        //-------------------------------------------
        TMP_SpriteAsset getCurrentJoystick()
        {
            if (RewiredManager.Instance.HasMenuPlayer() && RewiredManager.Instance.GetPlayer(0).controllers.GetLastActiveController() != null && RewiredManager.Instance.GetPlayer(0).controllers.joystickCount > 0)
            {
                int iGamepadIndex = RewiredManager.Instance.GetPlayer(0).controllers.Joysticks[0].id;

                string s = "steam: ";
                s += SteamInput.GetInputTypeForHandle(SteamInput.GetControllerForGamepadIndex(iGamepadIndex));
                Debug.Log(s);

                switch (SteamInput.GetInputTypeForHandle(SteamInput.GetControllerForGamepadIndex(iGamepadIndex)))
                {
                    case ESteamInputType.k_ESteamInputType_PS4Controller:
                        return m_oSpriteAssetPS4;
                    case ESteamInputType.k_ESteamInputType_PS5Controller:
                        return m_oSpriteAssetPS5;
                    case ESteamInputType.k_ESteamInputType_SwitchProController:
                        return m_oSpriteAssetSwitchPro;
                    default:
                        return m_oSpriteAssetGameCore;
                }
            }

            return m_oSpriteAssetGameCore;
        }


        //-------------------------------------------
        public static void updateSpriteAsset()
        {
            bool bUsingKeyboard = Application.isPlaying && RewiredManager.Instance != null && RewiredManager.Instance.HasMenuPlayer() && RewiredManager.Instance.GetPlayer(0).controllers.hasKeyboard;

            if (bUsingKeyboard != Instance.m_bUsingKeyboard)
            {
                Instance.m_bUsingKeyboard = bUsingKeyboard;
                if (Instance.m_bUsingKeyboard)
                {
                    Instance.m_oSpriteAsset.fallbackSpriteAssets[0] = Instance.m_oKeyboard;
                    Instance.m_oSpriteAsset.fallbackSpriteAssets[1] = Instance.getCurrentJoystick();
                }
                else
                {
                    Instance.m_oSpriteAsset.fallbackSpriteAssets[0] = Instance.getCurrentJoystick();
                    Instance.m_oSpriteAsset.fallbackSpriteAssets[1] = Instance.m_oKeyboard;
                }
            } 
        }

        //-------------------------------------------------------------------
        public static string getTranslation(string _sCategory, string _sKey, bool _bParams = false, bool _bSplitInLines=false)
        {
            if (string.IsNullOrEmpty(_sCategory) || string.IsNullOrEmpty(_sKey))
            {
                return "";
            }

            string sTranslation = GridlyLocal.GetStringData("Bounce", _sCategory, _sKey);
            if (string.IsNullOrEmpty(sTranslation))
            {
                sTranslation = "*** " + _sCategory + " | " + _sKey + " ***";
                Debug.Log("ID '" + _sCategory + " | " + _sKey + "' is not localized");
            }
            else
            {
                if(_bSplitInLines)
                {
                    sTranslation = sTranslation.Replace(" ", "\n");
                }
                sTranslation = sTranslation.Replace("\\n", "\n");

                if (_bParams)
                {
                    for (int iGlobalValue = 0; iGlobalValue < m_dGlobalValues.Keys.Count; ++iGlobalValue)
                    {
                        string sGlobalKeyValue = m_dGlobalValues.Keys.ToList()[iGlobalValue];
                        sTranslation = sTranslation.Replace(sGlobalKeyValue, m_dGlobalValues[sGlobalKeyValue]);
                    }
                }

                sTranslation = sTranslation.Replace("\\N", "<br>");

                bool bUsingKeyboard = Application.isPlaying && RewiredManager.Instance != null && RewiredManager.Instance.HasMenuPlayer() && RewiredManager.Instance.GetPlayer(0).controllers.hasKeyboard;

                if (bUsingKeyboard != Instance.m_bUsingKeyboard)
                {
                    Instance.m_bUsingKeyboard = bUsingKeyboard;
                    if (Instance.m_bUsingKeyboard)
                    {
                        Instance.m_oSpriteAsset.fallbackSpriteAssets[0] = Instance.m_oKeyboard;
                        Instance.m_oSpriteAsset.fallbackSpriteAssets[1] = Instance.getCurrentJoystick();
                    }
                    else
                    {
                        Instance.m_oSpriteAsset.fallbackSpriteAssets[0] = Instance.getCurrentJoystick();
                        Instance.m_oSpriteAsset.fallbackSpriteAssets[1] = Instance.m_oKeyboard;
                    }
                }

                sTranslation = Instance.replaceButtons(sTranslation);
            }

            return sTranslation;
        }

        //-------------------------------------------------------------------
        string replaceButtons(string sTranslation)
        {
            sTranslation = sTranslation.Replace("[Accept]", "<sprite name=\"accept\">");
            sTranslation = sTranslation.Replace("[X]", "<sprite name=\"left\">");
            sTranslation = sTranslation.Replace("[A]", "<sprite name=\"bottom\">");
            sTranslation = sTranslation.Replace("[B]", "<sprite name=\"right\">");
            sTranslation = sTranslation.Replace("[Y]", "<sprite name=\"top\">");
            sTranslation = sTranslation.Replace("[left stick]", "<sprite name=\"LS\">");
            sTranslation = sTranslation.Replace("[left joystick]", "<sprite name=\"LS\">");
            sTranslation = sTranslation.Replace("[right trigger]", "<sprite name=\"sprint\">");

            return sTranslation;
        }

        //-------------------------------------------
        public static void setGlobalVariable(string _sKey, string _sValue)
        {
            m_dGlobalValues[_sKey] = _sValue;
        }

        public static void removeGlobaVariable(string _sKey)
        {
            m_dGlobalValues.Remove(_sKey);
        }


        //-------------------------------------------
        public static string getCurrentLanguage()
        {
            return Gridly.Project.singleton.targetLanguage.name;
        }


        //-------------------------------------------
        public static void setLanguage(string _sLanguage)
        {
            Gridly.Project.singleton.SetChosenLanguageCode(_sLanguage);
            CultureInfo.CurrentCulture = new CultureInfo(_sLanguage.Substring(0, 2) + "-" + _sLanguage.Substring(2, 2));
        }

        //-------------------------------------------
        public static void updateLocalizedStrings()
        {
            Gridly.Project.singleton.m_oOnLanguageChanged.Invoke();
        }

        //-------------------------------------------
        public static List<string> getAllLanguages()
        {
            List<string> asLanguages = new List<string>();
            foreach (LangSupport oLang in Gridly.Project.singleton.langSupports)
            {
                asLanguages.Add(oLang.name);
            }

            return asLanguages;
        }

        //-------------------------------------------
        public static string getLanguageName(string _sLanguage)
        {
            LanguageNames oLang = Instance.m_aoLanguages.Find(oLang => oLang.m_sGridlyName == _sLanguage);

            if (oLang == null)
                return _sLanguage;

            return Localization.getTranslation(oLang.m_sCategory, oLang.m_sKey);
        }

        //-------------------------------------------
        public static List<string> getNicknames()
        {
            List<Record> aoNicknames = Gridly.Project.singleton.grids[0].records.Where(oGrid => oGrid.pathTag == "nicknames").ToList();
            List<string> asNicknames = new List<string>();
            foreach(Record oNickname in aoNicknames)
            {
                asNicknames.Add(oNickname.recordID);
            }

            return asNicknames;
        }

        //-------------------------------------------
        public static string getNickname(int _iIndex)
        {
            if (_iIndex < 0)
                return "";

            return Localization.getTranslation("nicknames", "nickname" + (_iIndex + 1).ToString());
        }

        //-------------------------------------------
        public void languageChanged()
        {
            if (getCurrentLanguage().Equals("zhCN"))
            {
                m_oMainFont.fallbackFontAssetTable = m_aoChineseSimplified;
            }
            else if (getCurrentLanguage().Equals("zhTW"))
            {
                m_oMainFont.fallbackFontAssetTable = m_aoChineseTraditional;
            }
            else if (getCurrentLanguage().Equals("jaJP"))
            {
                m_oMainFont.fallbackFontAssetTable = m_aoJapanese;
            }

            if (getCurrentLanguage().Contains("arSA"))
            {
                foreach(Material material in m_aoMaterials)
                {
                    material.SetColor("_UnderlayColor", new Color(0f,0f,0f,0f));
                }
            }
            else
            {
                foreach (Material material in m_aoMaterials)
                {
                    material.SetColor("_UnderlayColor", new Color(0f, 0f, 0f, 1f));
                }
            }
        }
    }

}
