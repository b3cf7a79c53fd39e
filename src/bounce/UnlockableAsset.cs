/*
 * MonoBehaviour that tags a scene object with a string ID.
 */
using UnityEngine;

namespace bounce
{
    public class UnlockableAsset : MonoBehaviour
    {
        public string m_sID;
    }
}
