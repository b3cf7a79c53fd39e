/*
 * Each frame, places this camera as the mirror image of the CameraManager's camera across the
 * world plane y = 0. The position's y is negated, pitch and roll are negated, yaw is kept, and the
 * field of view is copied.
 */
using UnityEngine;

namespace bounce
{
    public class scr_reflectionCamera : MonoBehaviour
    {
        Camera m_oReflectionCamera;

        void Awake()
        {
            m_oReflectionCamera = GetComponent<Camera>();
        }

        void Update()
        {
            Camera r_oCamera = SceneSingleton<CameraManager>.Instance.getCamera();

            Vector3 s_vTempCamPos = r_oCamera.transform.position;
            // For example, a camera at (1, 5, 2) gives a reflection at (1, -5, 2).
            s_vTempCamPos.y *= -1;
            transform.position = s_vTempCamPos;
            m_oReflectionCamera.transform.rotation = Quaternion.Euler(-r_oCamera.transform.eulerAngles.x, r_oCamera.transform.eulerAngles.y, -r_oCamera.transform.eulerAngles.z);
            m_oReflectionCamera.fieldOfView = r_oCamera.fieldOfView;
        }
    }
}
