/*
 * Components that drive Unity Animators. A state machine behaviour sets or clears a trigger when
 * its state is entered, and timed or player events play a state, set a float parameter or fire a
 * trigger when played. Parameter and state names are hashed once in Awake or initialize, so play
 * relies on initialize having run first. PlayerAnimatorSetTrigger passes its name string straight
 * through instead.
 */
namespace bounce {
    using UnityEngine;

    public class EnableAnimationTrigger : StateMachineBehaviour
    {
        public string m_sTrigger;

        public bool m_bEnable = true;

        int m_iTriggerID;

        void Awake()
        {
            Debug.Log("EnableAnimationTrigger - " + m_sTrigger);
            // Hashed once here so OnStateEnter avoids string lookups; changing m_sTrigger
            // afterwards has no effect.
            m_iTriggerID = Animator.StringToHash(m_sTrigger);
        }

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // With m_bEnable false the same trigger is cleared on entry, cancelling any pending
            // activation.
            if (m_bEnable)
            {
                animator.SetTrigger(m_iTriggerID);
            }
            else
            {
                animator.ResetTrigger(m_iTriggerID);
            }
        }
    }

    public class PlayAnimation : TimedEvent
    {
        public string m_sName;
        public Animator m_oAnimator;
        public int m_iLayer;
        public float m_fNormalizedTime;
        public float m_fBlendingTime;

        private int m_iID;

        protected override void initialize()
        {
            base.initialize();
            m_iID = Animator.StringToHash(m_sName);
        }

        public override void play()
        {
            base.play();

            // A positive blend time cross-fades from the current state; zero or less switches
            // instantly at m_fNormalizedTime.
            if (m_fBlendingTime > 0.0f)
            {
                m_oAnimator.CrossFade(m_iID, m_fBlendingTime, m_iLayer, m_fNormalizedTime);
            }
            else
            {
                m_oAnimator.Play(m_iID, m_iLayer, m_fNormalizedTime);
            }
        }
    }

    public class PlayerAnimatorPlay : PlayerEvent
    {
        [SerializeField]
        private string m_sStateName;

        [SerializeField]
        private float m_fBlendingTime;

        public override void play()
        {
            base.play();
            GameUtils.playPlayerAnimation(m_oPlayer, m_sStateName, m_fBlendingTime);
        }

        /// <summary>
        /// Changes the state that later play calls will use.
        /// </summary>
        public void setStateName(string _sName)
        {
            m_sStateName = _sName;
        }
    }

    public class PlayerAnimatorSetFloat : PlayerEvent
    {
        public string m_sName;
        public float m_fValue;

        private int m_iID;

        protected override void initialize()
        {
            base.initialize();
            m_iID = Animator.StringToHash(m_sName);
        }

        public override void play()
        {
            base.play();
            m_oPlayer.m_oAnimator.SetFloat(m_iID, m_fValue);
        }
    }

    public class PlayerAnimatorSetTrigger : PlayerEvent
    {
        [SerializeField]
        private string m_sTrigger;

        protected override void initialize()
        {
            base.initialize();
        }

        public void SetTrigger(string _trigger)
        {
            m_sTrigger = _trigger;
        }

        public override void play()
        {
            base.play();
            // No hash is cached here, so SetTrigger can change the name at any time.
            m_oPlayer.m_oAnimator.SetTrigger(m_sTrigger);
        }
    }
}
