// Stand-in for UnityEngine.Resources, ResourceRequest, TextAsset and RuntimePlatform: there are no
// packed resources, so a load finds nothing and gives null.
using System.Text;

namespace UnityEngine
{
    /// <summary>Only named as a type by the code; it uses none of its values.</summary>
    public enum RuntimePlatform { }

    /// <summary>A text or binary asset; its bytes are the asset's data, set by whoever makes it.</summary>
    public class TextAsset : Object
    {
        public byte[] bytes = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class ResourceRequest : YieldInstruction
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Done at once: the request's asset is null, as no resource is there.</summary>
        public static ResourceRequest LoadAsync<T>(string _sPath) where T : Object { return new ResourceRequest(); }
        public static void UnloadAsset(Object _oAsset) { }
    }
}
