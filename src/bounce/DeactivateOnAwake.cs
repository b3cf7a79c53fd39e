/*
 * Deactivates its GameObject as soon as Unity calls Awake.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce {
    public class DeactivateOnAwake : MonoBehaviour {
        private void Awake() {
            gameObject.SetActive(false);
        }
    }
}
