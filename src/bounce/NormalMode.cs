/*
 * Gameplay mode reported as the match mode. Every override here only calls the base, and the base
 * bodies in GameplayMode are empty, so apart from getMode this mode adds no behaviour of its own.
 */
namespace bounce
{
    public class NormalMode : GameplayMode
    {
        public override eGameplayMode getMode()
        {
            return eGameplayMode.Match;
        }

        public override void ballTouchedHoop(BallEntity _oBall)
        {
            base.ballTouchedHoop(_oBall);
        }

        public override void ballTouchedLayer(BallEntity _oBall, int layer)
        {
            base.ballTouchedLayer(_oBall, layer);
        }

        public override void ballTouchedSurface(BallEntity _oBall)
        {
            base.ballTouchedSurface(_oBall);
        }

        public override void endMatch()
        {
            base.endMatch();
        }

        public override void initialize()
        {
            base.initialize();
        }

        public override void startMatch()
        {
            base.startMatch();
        }

        public override void update()
        {
            base.update();
        }
    }
}
