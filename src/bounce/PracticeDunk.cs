/*
 * Practice step that shows the target area on the court, forbids pass, shoot, steal, intercept,
 * jump and rebound for player 0, and moves on once player 0 is dunking. The area's collider stays
 * off until the animator's current state length has passed, and then EnableCollider turns it on.
 * deactivate adds dunk to the forbidden list, turns the collider off and shrinks the area.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeDunk : PracticeBehavior
	{

		[SerializeField]
		private Vector2 m_oAreaCenterDimensions;

		private PracticeAreaCollider m_oArea;

		private bool m_bAnimationDone;

		private static readonly int ToShrink = Animator.StringToHash( "ToShrink" );

		public override void activate()
		{
			base.activate();
			m_oArea = SceneSingleton<InGameUI>.Instance.getPracticeArea();
			m_oArea.set( true );


			RectTransform rectTransform = m_oArea.GetComponent<RectTransform>();
			m_oArea.SphereCollider.enabled = true;
            rectTransform.anchoredPosition = m_oAreaCenterDimensions;

			// This later write of the world position decides where the area ends up, not the
			// anchored position set above.
			rectTransform.transform.position = new Vector3(11.5f,0.01f,0f);

            m_oArea.SphereCollider.enabled = false;
            m_oArea.PlayAnimation("grow");
			// The delay is the length in seconds of layer 0's current animator state.
			Invoke(nameof(EnableCollider), m_oArea.Animator.GetCurrentAnimatorStateInfo( 0 ).length);

			m_oPlayer.setForbiddenMechanics( eMechanics.PASS | eMechanics.SHOOT | eMechanics.STEAL | eMechanics.INTERCEPT | eMechanics.JUMP | eMechanics.REBOUND );
		}

		void EnableCollider()
		{
            m_oArea.SphereCollider.enabled = true;
        }

		public override void update()
		{
			base.update();

			if(m_oPlayer.isInDunk())
            {
				next();
            }

		}

        public override void deactivate()
        {
	        base.deactivate();

			m_oPlayer.setForbiddenMechanics( eMechanics.PASS | eMechanics.SHOOT | eMechanics.DUNK | eMechanics.STEAL | eMechanics.INTERCEPT | eMechanics.JUMP | eMechanics.REBOUND );
			m_oArea.SphereCollider.enabled = false;
            m_oArea.RigidBody.Sleep();
            m_oArea.Animator.SetTrigger( ToShrink );
        }
	}


}
