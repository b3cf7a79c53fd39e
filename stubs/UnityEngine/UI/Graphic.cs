// Stand-in for UnityEngine.UI's graphics (Graphic, Image, RawImage, Text): they keep the values
// set on them; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        static Material s_oDefaultMaterial;
        [SerializeField] Color m_cColor = Color.white;
        [SerializeField] Material m_oMaterial;

        public Color color { get { return m_cColor; } set { m_cColor = value; } }
        /// <summary>With no material set, the shared default one.</summary>
        public Material material
        {
            get { return m_oMaterial != null ? m_oMaterial : s_oDefaultMaterial ?? (s_oDefaultMaterial = new Material(Shader.Find("UI/Default"))); }
            set { m_oMaterial = value; }
        }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>
        /// Does nothing here; Unity's marks the material for a rebuild at the next canvas update.
        /// </summary>
        public void SetMaterialDirty() { }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_oSprite;
        [SerializeField] float m_fFillAmount = 1f;

        public Sprite sprite { get { return m_oSprite; } set { m_oSprite = value; } }
        public float fillAmount { get { return m_fFillAmount; } set { m_fFillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_oTexture;

        public Texture texture { get { return m_oTexture; } set { m_oTexture = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_sText = "";

        public string text { get { return m_sText; } set { m_sText = value; } }
    }
}
