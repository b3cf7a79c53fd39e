using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The debug display of a player's state, hidden outside debugging.
    /// </summary>
    public class StateVisualDebug : MonoBehaviour
    {
    }
}
