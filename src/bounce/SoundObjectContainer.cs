/*
 * A component holding an Inspector-assigned array of Unity objects, with no behavior of its own.
 */
using UnityEngine;

namespace bounce
{
    public class SoundObjectContainer : MonoBehaviour
    {
        public Object[] m_aoSoundObjects;
    }
}
