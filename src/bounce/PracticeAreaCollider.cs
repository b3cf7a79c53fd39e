/*
 * Target area for practice. It reacts to trigger messages forwarded through ITriggerable by
 * playing an enter animation and a sound, and tracks whether something is inside and for how long.
 * set shows or hides the area, re-arms the sound and wakes or sleeps its Rigidbody. If Unity has
 * not yet run Awake, set calls it first so the cached components exist.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeAreaCollider : MonoBehaviour, ITriggerable
	{
		[SerializeField]
		private Animator m_oAnimatior;




        private SphereCollider m_oSphereCollider;
        private Rigidbody m_oRigidBody;
        private float m_oTimeInside;

        private bool m_bCanPlayAudio;
        private bool m_bTriggerInside;
        private bool m_bHasAwaked;

        public Animator Animator
        {
	        get { return m_oAnimatior; }
        }

        public Rigidbody RigidBody
        {
	        get { return m_oRigidBody; }
        }

        public SphereCollider SphereCollider => m_oSphereCollider;

        public float TimeInside => m_oTimeInside;

        public bool TriggerInside => m_bTriggerInside;

        public void set( bool bSet )
        {
	        // An object that has never been active has not run Awake, and m_oRigidBody is used
	        // just below.
	        if ( !m_bHasAwaked )
	        {
		        Awake();
	        }

	        if ( bSet )
	        {
		        m_bCanPlayAudio = true;
		        m_bTriggerInside = false;
		        m_oRigidBody.WakeUp();
	        }
	        else
	        {
		        m_oRigidBody.Sleep();
	        }
            gameObject.SetActive(bSet);
        }

        private void Awake()
		{
			m_bHasAwaked = true;
			m_oRigidBody = GetComponent<Rigidbody>();
            m_oSphereCollider = GetComponent<SphereCollider>();
		}
		void ITriggerable.OnTriggerEnter()
		{

			// The sound plays once per set(true). Later entries only replay the animation.
			if (m_bCanPlayAudio)
			{
				SceneSingleton<AudioManager>.Instance.playSoundUnitByName( "PracticeReachPoint", 1, false );
				m_bCanPlayAudio = false;
			}


            m_bTriggerInside = true;
            m_oAnimatior.Play("enter");
		}

		void ITriggerable.OnTriggerStay()
		{
			m_bTriggerInside = true;
			m_oTimeInside += Time.deltaTime;
		}

		void ITriggerable.OnTriggerExit()
		{
			// Exit resets the timer, so TimeInside sums Time.deltaTime only over the current
			// unbroken stay.
			m_oTimeInside = 0;
			m_bTriggerInside = false;
		}

		public void PlayAnimation(string sAnimation)
		{
			m_oAnimatior.Play( sAnimation );
        }
	}


}
