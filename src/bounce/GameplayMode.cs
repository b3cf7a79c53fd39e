/*
 * Abstract base for gameplay modes. Subclasses must report their mode, and every other hook
 * (initialize, update, match start and end, ball contacts) is an empty default, so a subclass
 * overrides only the hooks it uses.
 */
namespace bounce
{
    public abstract class GameplayMode
    {
        public abstract eGameplayMode getMode();
        public virtual void initialize()
        {

        }

        public virtual void update()
        {

        }

        public virtual void startMatch()
        {

        }

        public virtual void endMatch()
        {

        }

        public virtual void ballTouchedSurface(BallEntity _oBall)
        {

        }

        public virtual void ballTouchedHoop(BallEntity _oBall)
        {

        }

        public virtual void ballTouchedLayer(BallEntity _oBall, int layer)
        {

        }
    }
}
