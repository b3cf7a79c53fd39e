// Stand-in for UnityEngine.Material and Shader: a material keeps the values set on it by property
// name (an id from Shader.PropertyToID stands for its name); nothing is drawn. Every shader asked
// for by name is found.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_dShaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_dIds = new Dictionary<string, int>();
        static readonly List<string> s_asNames = new List<string>();

        public static Shader Find(string _sName)
        {
            // Unlike Unity's Shader.Find, which gives null for a shader that is not present, this
            // stub makes and caches a new Shader for any name, so callers never see null here.
            if (!s_dShaders.TryGetValue(_sName, out Shader o)) s_dShaders[_sName] = o = new Shader { name = _sName };
            return o;
        }

        /// <summary>The same name always gives the same id.</summary>
        public static int PropertyToID(string _sName)
        {
            if (!s_dIds.TryGetValue(_sName, out int i)) { s_dIds[_sName] = i = s_asNames.Count; s_asNames.Add(_sName); }
            return i;
        }

        internal static string propertyName(int _iId) { return _iId >= 0 && _iId < s_asNames.Count ? s_asNames[_iId] : "#" + _iId; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_dValues = new Dictionary<string, object>();
        readonly Shader m_oShader;

        /// <summary>
        /// Fixed at 2000 here, whatever the shader; in Unity a material that has not set its own
        /// queue reports its shader's queue.
        /// </summary>
        public int renderQueue = 2000;

        public Material(Shader _oShader) { m_oShader = _oShader; }
        public Material(Material _oSource)
        {
            m_oShader = _oSource.m_oShader;
            renderQueue = _oSource.renderQueue;
            name = _oSource.name;
            foreach (var kv in _oSource.m_dValues) m_dValues[kv.Key] = kv.Value;
        }

        T get<T>(string _sName) { return m_dValues.TryGetValue(_sName, out object o) && o is T t ? t : default; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string _sName, Color _cValue) { m_dValues[_sName] = _cValue; }
        public Color GetColor(string _sName) { return get<Color>(_sName); }
        public void SetFloat(int _iId, float _fValue) { m_dValues[Shader.propertyName(_iId)] = _fValue; }
        public void SetVector(string _sName, Vector4 _vValue) { m_dValues[_sName] = _vValue; }
        public void SetVector(int _iId, Vector4 _vValue) { SetVector(Shader.propertyName(_iId), _vValue); }
        public void SetTexture(string _sName, Texture _oValue) { m_dValues[_sName] = _oValue; }
        public void SetTextureOffset(string _sName, Vector2 _vOffset) { m_dValues[_sName + "_ST.offset"] = _vOffset; }
    }
}
