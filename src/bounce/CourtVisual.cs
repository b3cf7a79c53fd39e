/*
 * Holds the left and right hoop circle colliders assigned in the scene.
 */
using UnityEngine;

namespace bounce
{
	public class CourtVisual : MonoBehaviour
	{

		public CircleCollider2D m_oHoopLeft;
		public CircleCollider2D m_oHoopRight;

	}
}
