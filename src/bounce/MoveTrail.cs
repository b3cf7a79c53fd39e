/*
 * Moves its transform along a path around the parent's position each frame, and returns it to the
 * local origin on enable and on disable.
 */
using UnityEngine;

namespace bounce
{
	public class MoveTrail : MonoBehaviour
	{
		[SerializeField]
		float m_fRadius = 0.5f;
		[SerializeField]
		float m_fSpeed = 3;

		private void OnEnable()
		{
			transform.localPosition = Vector3.zero;
		}

		void Update()
		{
			float fTime = Time.realtimeSinceStartup * m_fSpeed;
			// With x = cos(2t) and y = sin(t), x equals 1 - 2y², so the point sweeps back and
			// forth along a parabolic arc scaled by m_fRadius. The arc is offset 1 unit forward
			// and 0.3 units up in world axes, and it is timed by realtimeSinceStartup, so
			// timeScale does not slow it.
			transform.position = transform.parent.position + m_fRadius * (Vector3.right * Mathf.Cos(fTime * 2) + Vector3.up * Mathf.Sin(fTime)) + Vector3.forward * 1 + Vector3.up * 0.3f;
		}
		
		private void OnDisable()
		{
			transform.localPosition = Vector3.zero;
		}
	}
}
