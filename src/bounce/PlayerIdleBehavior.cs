/*
 * Keeps a player idle until a human-controlled player is allowed to move: the ball is in play, no
 * throw-in sequence is running and the MOVE mechanic is permitted. The check runs both on
 * activation and on every update, so a player who is already eligible leaves idle at once. On
 * leaving, the ball-in-hands pose is released if the player has a ball rotator.
 */
namespace bounce
{
    public class PlayerIdleBehavior : PlayerBehavior
    {
        public override void activate()
        {
            base.activate();
            changeStateIfNeeded();
        }

        public override void update()
        {
            base.update();
            changeStateIfNeeded();
        }

        private void changeStateIfNeeded()
        {
            // AI players fail the first condition, so this behavior never moves them out of idle.
            if (m_oPlayer.isHuman() && StateMachineSingleton<GameplayManager>.Instance.BallInPlay && !StateMachineSingleton<GameplayManager>.Instance.isThrowInSequenceRunning() && m_oPlayer.isMechanicAllowed(eMechanics.MOVE))
            {
                m_oPlayer.toMove(false);
            }
        }

        public override void deactivate()
        {
            base.deactivate();

            if (m_oPlayer.m_oPlayerBallRotator)
            {
                m_oPlayer.m_oPlayerBallRotator.ballInHands(false);
            }
        }
    }
}
