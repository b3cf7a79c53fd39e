/*
 * Practice step that calls AddAlleyOopsToBeDone on the practice data and shows m_iAlleyOops over a
 * fixed 3 in the UI counter. It then changes to m_oOnComplete if the call returned true, otherwise
 * to m_oNextState.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeAlleyOopCheck : PracticeBehavior
	{

		[SerializeField]
		private PracticeProData m_oPracticeProData;

		[SerializeField]
		private State m_oOnComplete;

		[SerializeField]
		private State m_oNextState;
		
		public override void activate()
		{
			base.activate();

			State destinationState = m_oPracticeProData.AddAlleyOopsToBeDone() ? m_oOnComplete : m_oNextState;
			SceneSingleton<InGameUI>.Instance.addSuccesCounterEvent(m_oPracticeProData.m_iAlleyOops.ToString() + " / " + 3.ToString());
			destinationState.changeToMe( false );
		}
	}


}
