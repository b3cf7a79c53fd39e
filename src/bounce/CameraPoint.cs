/*
 * Authored camera pose whose transform and m_fFOV GameplayCamera blends between.
 */
using UnityEngine;

namespace bounce
{
public class CameraPoint : MonoBehaviour
{
	public float m_fFOV = 20f;
}
}
