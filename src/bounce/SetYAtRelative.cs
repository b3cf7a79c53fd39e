/*
 * Each late update, moves m_oT to m_oRelativeTo's position with no rotation, then sets its Y to
 * the fixed m_fHeight.
 */
using UnityEngine;
namespace bounce
{
    public class SetYAtRelative : Behavior
    {
        public FENVERIXTransform m_oT;
        public FENVERIXTransform m_oRelativeTo;
        public float m_fHeight;

        protected override void initialize()
        {
            base.initialize();

            // Both transforms are resolved here, and initialize runs before the state first calls
            // lateUpdate.
            m_oT.initialize();
            m_oRelativeTo.initialize();
        }



        public override void lateUpdate()
        {
            base.lateUpdate();

            m_oT.get().position = m_oRelativeTo.get().position;
            m_oT.get().rotation = Quaternion.identity;
            m_oT.get().setPositionY(m_fHeight);
        }
    }
}
