/*
 * Empty component with no fields or behaviour.
 */
using RTLTMPro;
using UnityEngine;

namespace bounce
{
    public class FontCheck : MonoBehaviour
    {
    }
}
