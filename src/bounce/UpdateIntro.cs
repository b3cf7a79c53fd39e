/*
 * Stages the pre-tip-off intro. Activation places the ball at the court origin, snaps the gameplay
 * camera to it and sets every team's jump-ball formation. It then puts each player two units out
 * to its side and two forward of its formation spot, so the player walks back to that spot. Each
 * update runs moveToFormation, which turns stopped players toward the ball and deactivates the
 * state once no player is moving.
 */
using UnityEngine;

namespace bounce
{
    public class UpdateIntro : UpdateMatchState
    {
        //--------------------------------------------------------------
        public override void activate()
        {
            // Must come first, because the base activation fills m_oBall, which is used below.
            base.activate();

            GameUtils.ms_oBall.releaseBall();

            // The ball's centre sits one radius plus skin above y = 0, so it rests on the floor;
            // e.g. radius 0.12 and skin 0.01 give a height of 0.13.
            m_oBall.transform.position = Vector3.up * (m_oBall.m_fRadius + m_oBall.m_fBallSkin);
            m_oBall.resetBall();

            SceneSingleton<CameraManager>.Instance.m_oGameplayCamera.teleportCameraToBall();

            for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoTeams.Count; ++i)
            {
                StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[i].setFormationJumpBall();
            }

            for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; ++i)
            {
                PlayerEntity oPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[i];
                Vector3 v3FormationDest = oPlayer.m_oMyTeam.getFormationDestinationPosition(oPlayer.m_iIndexInTeam, true);
                oPlayer.resetAnimator();
                oPlayer.stop(false);
                oPlayer.clearPendingTransitions();

                bool bSide = oPlayer.m_oMyTeam.m_bLeftOrRightSide;
                Vector3 v3SideDir = bSide ? Vector3.left : Vector3.right;

                // For a left-side team v3SideDir is left, so the player starts 2 units further
                // left and 2 forward, faces right, and goToAndWait walks it back to its spot
                // facing right (-v3SideDir).
                oPlayer.setPosition(v3FormationDest + v3SideDir * 2 + Vector3.forward * 2);
                oPlayer.setWantedForward(bSide ? Vector3.right : Vector3.left, true);
                oPlayer.goToAndWait(v3FormationDest, -v3SideDir);
                oPlayer.setFacingMovement(true);
            }

            CurrentAction = moveToFormation;
        }

        public void moveToFormation()
        {
            bool bDone = true;
            for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; ++i)
            {
                PlayerEntity oPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[i];
                // A player counts as arrived once its speed is 0.01 or less; any faster player
                // keeps the state running for another update.
                if (oPlayer.m_vVelocity.magnitude > 0.01f)
                {
                    bDone = false;
                }
                else
                {
                    oPlayer.setWantedForward(Utils.toVector3xz(GameUtils.posXZ(m_oBall) - GameUtils.posXZ(oPlayer)), false);
                }
            }

            if (bDone)
            {
                deactivate();
            }
        }
    }
}
