/*
 * Declares an empty MonoBehaviour component with no behaviour of its own.
 */
using UnityEngine;

namespace bounce {
    public class DebugUI : MonoBehaviour
    {
    }
}
