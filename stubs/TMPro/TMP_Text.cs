// Stand-in for TextMesh Pro's text components: they keep their text; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshPro : TMP_Text { }
}
