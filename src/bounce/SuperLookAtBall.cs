/*
 * Keeps this object aimed at the first BallEntity found at Awake, within angle limits. At startup
 * it stores the initial forward as a yaw in the XZ plane and as a pitch in a vertical plane. Every
 * frame it measures the ball's direction relative to those, clamps yaw to m_vXRange and pitch to
 * m_vYRange, and eases both with SmoothDampAngle. It then rebuilds a forward vector from the
 * starting angles plus the eased offsets.
 */
using UnityEngine;

namespace bounce
{
	public class SuperLookAtBall : MonoBehaviour
	{
		private Transform m_oT;
	
		private Vector2 m_vInitialVectorXZ;
		private Vector2 m_vInitialVectorXY;
		private float m_fInitialYAngle;
		private float m_fInitialXAngle;
		private float m_fAngleX;
		private float m_fAngleY;
		private float m_fAngleXVelocity;
		private float m_fAngleYVelocity;

		public float m_fSmoothTime;

		public Vector2 m_vXRange;
		public Vector2 m_vYRange;

		//------------------------------------------------------------------
		private void Awake()
		{
			// The ball is looked up once, so a BallEntity must already exist at Awake, and one
			// created later is not tracked.
			m_oT = FindFirstObjectByType<BallEntity>().transform;

			// The vertical plane comes from the forward's horizontal heading, which isolates pitch
			// in the 2D result.
			m_vInitialVectorXY = transform.forward.transformPoint(Vector3.zero, transform.forward.toYAt(0.0f).normalized, Vector3.up, 
				Vector3.zero, Vector3.forward, Vector3.up).toVector2zy();
			m_fInitialYAngle = Vector2.right.signedAngle(m_vInitialVectorXY);

			m_vInitialVectorXZ = transform.forward.toVector2xz();
			m_fInitialXAngle = Vector2.up.signedAngle(m_vInitialVectorXZ);
		}
		//------------------------------------------------------------------
		private void Update()
		{
			// Unit direction from this object to the ball, re-read each frame as the ball moves.
			Vector3 vForward = (m_oT.position - transform.position).normalized;

			var vForwardYZProjected = vForward.transformPoint(Vector3.zero, transform.forward.toYAt(0.0f).normalized, Vector3.up, 
				Vector3.zero, Vector3.forward, Vector3.up).toVector2zy();
			float fYAngle = m_vInitialVectorXY.signedAngle(vForwardYZProjected);
			fYAngle = Mathf.Clamp(fYAngle, m_vYRange.x, m_vYRange.y);

			var vForwardXZ = vForward.toVector2xz().normalized;
			float fXAngle = m_vInitialVectorXZ.signedAngle(vForwardXZ);
			// Yaw offset limit. With a range of (-45, 45), a ball 60 degrees to one side holds yaw
			// at the matching 45 limit.
			fXAngle = Mathf.Clamp(fXAngle, m_vXRange.x, m_vXRange.y);

			// Offsets begin at zero, so turning starts smoothly from the starting direction.
			m_fAngleX = Mathf.SmoothDampAngle(m_fAngleX, fXAngle, ref m_fAngleXVelocity, m_fSmoothTime);
			m_fAngleY = Mathf.SmoothDampAngle(m_fAngleY, fYAngle, ref m_fAngleYVelocity, m_fSmoothTime);

			// Pitch is rotated around world right before yaw around world up, and degrees are
			// converted to radians for rotateAroundAxis.
			Vector3 vNormal = Vector3.forward.rotateAroundAxis(Vector3.right, (m_fInitialYAngle + m_fAngleY) * Mathf.Deg2Rad);
			vNormal = vNormal.rotateAroundAxis(Vector3.up, (m_fInitialXAngle + m_fAngleX) * Mathf.Deg2Rad);
			transform.LookAt(transform.position + vNormal, Vector3.up);
		}
		//------------------------------------------------------------------
	}
}
