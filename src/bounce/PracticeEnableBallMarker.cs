/*
 * Practice step that shows or hides the ball's practice marker. While active it can fade the
 * marker by ball height, and deactivate always hides it.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeEnableBallMarker : PracticeBehavior
	{
		[SerializeField]
		private bool m_bBoolShowMark = true;

		[SerializeField]
		private bool m_bUpdateTransparency = true;
		
		private CanvasGroup m_oCanvasGroup;

		public override void activate()
		{
			base.activate();
			m_oBall.m_oPracticeMarkRoot.SetActive( m_bBoolShowMark );
			m_oCanvasGroup = m_oBall.GetComponentInChildren<CanvasGroup>();
			m_oCanvasGroup.alpha = 0;
		}

		public override void update()
		{
			base.update();

			if ( !m_bUpdateTransparency )
			{
				return;
			}

			// Alpha falls linearly with height: height 0 gives 1, 0.875 gives 0.5, and 1.75 or
			// more clamps to 0.
			var fAlpha = ( m_oBall.transform.position.y - 0f ) / ( 1.75f );

			m_oCanvasGroup.alpha = Mathf.Clamp01( 1 - fAlpha );
		}

		public override void deactivate()
		{
			base.deactivate();
			m_oBall.m_oPracticeMarkRoot.SetActive( false );
		}
	}


}
