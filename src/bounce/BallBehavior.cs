/*
 * Caches, at initialization, the BallEntity found on this behaviour's transform or its parents.
 */
namespace bounce
{
    public class BallBehavior : Behavior
    {
        protected BallEntity m_oBall;

        protected override void initialize()
        {
            base.initialize();
            m_oBall = transform.GetComponentInParent<BallEntity>();
        }
    }
}
