/*
 * Deactivates its own GameObject as soon as the component awakes.
 */
using UnityEngine;

namespace bounce
{
    public class SwitchJapaneseLogo : MonoBehaviour
    {
        private void Awake()
        {
            // Awake runs only on active objects, before any rendering.
            gameObject.SetActive(false);
        }
    }
}
