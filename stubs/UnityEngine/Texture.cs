// Stand-in for the engine's textures and sprites (Texture, Texture2D, RenderTexture, Sprite): they
// keep their settings; no pixel is held and nothing is drawn.
namespace UnityEngine
{
    public enum FilterMode { }
    public enum TextureWrapMode { }
    public enum RenderTextureFormat { }

    public class Texture : Object
    {
        public int anisoLevel = 1;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        internal readonly int m_iWidth, m_iHeight;

        public int depth;
        public RenderTextureFormat format;
        public bool useMipMap, autoGenerateMips = true;
        public int antiAliasing = 1;

        public RenderTexture(int _iWidth, int _iHeight, int _iDepth) { m_iWidth = _iWidth; m_iHeight = _iHeight; depth = _iDepth; }

        /// <summary>There is no graphics device; the texture counts as made.</summary>
        public bool Create() { return true; }
    }

    /// <summary>A sprite asset; its texture is the asset's data, set by whoever makes it.</summary>
    public class Sprite : Object
    {
        public Texture2D texture;
    }
}
