/*
 * Keeps the attached camera's orthographic size at m_fSize times the object's world x scale, every
 * frame and in edit mode too. Example: size 0.5 with lossyScale.x of 4 gives 2.
 */
using UnityEngine;


namespace bounce
{
	[ExecuteInEditMode]
	public class copyScaleToCamera : MonoBehaviour
	{
		public float m_fSize = 0.5f;

		private Camera m_oCamera;

		private void OnEnable()
		{
			setScale();
		}

		void Update()
		{
			setScale();
		}

		private void setScale()
		{
			getCamera().orthographicSize = m_fSize * transform.lossyScale.x;
		}

		private Camera getCamera()
		{
			// The camera is cached; Unity's null check fetches it again if it was destroyed.
			if (m_oCamera == null)
			{
				m_oCamera = GetComponent<Camera>();
			}

			return m_oCamera;
		}
	}
}
