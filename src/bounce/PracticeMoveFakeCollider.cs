/*
 * Creates a temporary kinematic, gravity-free sphere body that follows the user's player and
 * carries a PracticeFakeCollider set up with the enter and exit flags. update moves it to the
 * player each frame with MovePosition, and deactivate destroys it.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeMoveFakeCollider : PracticeBehavior
    {
        private GameObject m_oFakeColliderClone;
        private Rigidbody m_oRigidbody;

        [SerializeField] bool m_bWithEnter = true;
        [SerializeField] bool m_bWithExit = false;
    
        public override void activate()
        {
            base.activate();

            m_oFakeColliderClone = new GameObject("FakeColliderClone");
            // The enter and exit flags are read only here, at creation.
            m_oFakeColliderClone.AddComponent<PracticeFakeCollider>().WithEnter(m_bWithEnter).WithExit(m_bWithExit);
            m_oFakeColliderClone.AddComponent<Rigidbody>();            
            m_oFakeColliderClone.AddComponent<SphereCollider>();            

            m_oRigidbody = m_oFakeColliderClone.GetComponent<Rigidbody>();
            m_oRigidbody.useGravity = false;
            m_oRigidbody.isKinematic = true;
        }

        public override void update()
        {
            base.update();

            m_oRigidbody.MovePosition(m_oPlayer.transform.position);
        }

        public override void deactivate()
        {
            Destroy(m_oFakeColliderClone);
            base.deactivate();
        }
    }
}
