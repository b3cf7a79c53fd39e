namespace bounce
{
    using UnityEngine;

    /// <summary>
    /// Holds empty Start and Update methods only, so it has no behaviour.
    /// </summary>
    public class LineDrawer : MonoBehaviour
    {
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
