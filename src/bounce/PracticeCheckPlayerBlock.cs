/*
 * Practice step that subscribes to ball-blocked signals while it is active and changes to
 * m_oOnPlayerBlock when one arrives.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeCheckPlayerBlock : PracticeBehavior
	{

		[SerializeField]
		private State m_oOnPlayerBlock;
        
        [SerializeField]
		[Range(0,1)]
		private int m_iTeamIndex;

		[SerializeField]
		[Range(0,2)]
		private int m_iPlayerIndex;

		private CompositeDisposable m_oDisposable = new CompositeDisposable();

		private PlayerEntity m_oPayerToBlock;
		private PlayerJumpBlockShot m_oJumpBlock; 
		public override void activate()
		{
			base.activate();
            // The subscription is added to m_oDisposable, and deactivate disposes it to end the
            // handler.
            SignalBus.Subscribe<BallBlockedEvent>(OnBallBlocked).AddTo(m_oDisposable);
		}



        private void OnBallBlocked(BallBlockedEvent oEvent)
        {
	        m_oOnPlayerBlock.changeToMe( false );
        }

        public override void deactivate()
		{
			base.deactivate();
			m_oDisposable.Dispose();
		}
	}
}
