/*
 * Component that only carries one public float on a GameObject.
 */
using UnityEngine;

namespace bounce
{
    public class AddedFloat : MonoBehaviour
    {
        public float value;
    }
}
