// Stand-in for TextMesh Pro (TMP_Text, TextMeshPro, TextMeshProUGUI, TMP_InputField, TMP_Dropdown,
// TMP_FontAsset, TMP_SpriteAsset): the components keep their text and settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextWrappingModes { NoWrap, Normal }

    public class TMP_Text : Graphic
    {
        [SerializeField] string m_sText = "";
        [SerializeField] Material m_oFontMaterial;
        [SerializeField] TextWrappingModes m_eTextWrappingMode = TextWrappingModes.Normal;

        public virtual string text { get { return m_sText; } set { m_sText = value ?? ""; } }
        public Material fontMaterial { get { return m_oFontMaterial; } set { m_oFontMaterial = value; } }
        public TextWrappingModes textWrappingMode { get { return m_eTextWrappingMode; } set { m_eTextWrappingMode = value; } }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        [SerializeField] string m_sText = "";

        public string text { get { return m_sText; } set { m_sText = value ?? ""; } }
    }

    public class TMP_Dropdown : UnityEngine.UI.Selectable { }

    public class TMP_FontAsset : ScriptableObject
    {
        /// <summary>The fonts searched for characters this one lacks.</summary>
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
        /// <summary>The sprite assets searched for sprites this one lacks.</summary>
        public List<TMP_SpriteAsset> fallbackSpriteAssets = new List<TMP_SpriteAsset>();
    }
}
