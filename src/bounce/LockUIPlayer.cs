using UnityEngine;

namespace bounce
{
    /// <summary>
    /// Holds the object at height 0 and facing world forward whatever its parent does.
    /// </summary>
    public class LockUIPlayer : MonoBehaviour
    {
        // Update is called once per frame
        void Update()
        {
            transform.setPositionY(0.0f);
            transform.rotation          = Quaternion.LookRotation(Vector3.forward, Vector3.up);
        }
    }
}
