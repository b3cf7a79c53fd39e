/*
 * Holds one menu camera setting: field of view, transition duration and an easing curve that is
 * linear from 0 to 1 by default.
 */
using UnityEngine;

namespace bounce
{
	public class MenuCameraData : MonoBehaviour
	{
		public float m_fFOV = 11f;

		public float m_fDuration = 0.5f;

		public AnimationCurve m_oCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	}
}
