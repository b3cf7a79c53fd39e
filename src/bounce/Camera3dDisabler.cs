/*
 * Switches the Camera on this object off or on when the DISABLE_3D_CAMERAS or ENABLE_3D_CAMERAS
 * event fires through the scene EventManager, listening from Awake until OnDestroy.
 */
using UnityEngine;


namespace bounce
{
    public class Camera3dDisabler : MonoBehaviour
    {
        public const string DISABLE_3D_CAMERAS = "DISABLE_3D_CAMERAS";
        public const string ENABLE_3D_CAMERAS = "ENABLE_3D_CAMERAS";

        void Awake()
        {
            SceneSingleton<EventManager>.Instance.StartListening(DISABLE_3D_CAMERAS, Disable3dCameras);
            SceneSingleton<EventManager>.Instance.StartListening(ENABLE_3D_CAMERAS, Enable3dCameras);
        }

        /// <summary>
        /// Removes the same handlers added in Awake, so the event manager stops calling into a
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance.StopListening(DISABLE_3D_CAMERAS, Disable3dCameras);
            SceneSingleton<EventManager>.Instance.StopListening(ENABLE_3D_CAMERAS, Enable3dCameras);
        }

        void Disable3dCameras()
        {
            GetComponent<Camera>().enabled = false;
        }

        void Enable3dCameras()
        {
            GetComponent<Camera>().enabled = true;
        }
    }
}
