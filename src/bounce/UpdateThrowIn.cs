/*
 * Runs a throw-in as a chain of per-frame steps held in CurrentAction. setup fires the
 * out-of-bounds and quarter-start signals as asked, gives possession to the thrower's team and
 * places the ball on the throw-in spot. It also sets both teams to their throw-in formation and
 * gives every other player a throw-in role. Without forced positions the thrower walks to the
 * spot, takes the ball and waits; with them, teams are teleported and the wait starts at once. A
 * moving ball ends the pass, and deactivate then calls cancelSequenceIfNeeded to restore the
 * thrower's flags.
 */
using UnityEngine;

namespace bounce
{
    public class UpdateThrowIn : UpdateMatchState
    {
        /// <summary>
        /// True from setup until cancelSequenceIfNeeded clears it, so the flag restore runs only
        /// once per sequence.
        /// </summary>
        public bool IsSequenceRunning { get; private set; }
        protected Vector3 m_v3Position;

        public void setup(PlayerEntity _oPlayerThrows, Vector2 _v2Position, bool _bForcePositions = false, bool bOutOfBounce = true, bool bEndOfPeriod = false)
        {
            if (bOutOfBounce)
            {
                SignalBus.AbstractFire(new OutBoundsEvent(), true);
            }
            if (bEndOfPeriod)
            {
                // PartyManager may not be setup if you are playing Training Currently
                var fireSignal = SceneSingleton<PartyManager>.Instance.GetPartyElement() == null
                    ? new QuarterStartedEvent()
                    : new QuarterStartedEvent(SceneSingleton<PartyManager>.Instance.GetPartyModifier());
                SignalBus.AbstractFire(fireSignal, true);
            }

            setupBase(_oPlayerThrows);

            IsSequenceRunning = true;

            StateMachineSingleton<GameplayManager>.Instance.setPossession(_oPlayerThrows.m_oMyTeam);

            m_v3Position = _v2Position.toVector3xz();
            m_oBall.forceFormationPosition(m_v3Position);

            // For the throw-in the thrower keeps focus, may leave the field and cannot fight.
            // checkPassEnd and cancelSequenceIfNeeded undo these settings.
            _oPlayerThrows.m_bBlockChangeFocus = true;
            if (_oPlayerThrows.m_oMyTeam.isHumanTeam())
                _oPlayerThrows.m_oMyTeam.findPlayerIdForPlayerEntity(_oPlayerThrows);
            _oPlayerThrows.m_bKeepInsideField = false;
            _oPlayerThrows.m_bAllowCombat = false;

            for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoTeams.Count; i++)
            {
                TeamEntity oTeam = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[i];
                oTeam.m_bAttack = oTeam == _oPlayerThrows.m_oMyTeam;

                oTeam.setFormationBaselineThrowIn();

                if (_bForcePositions)
                {
                    StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[i].teleportToFormationDestination();
                    if (oTeam == _oPlayerThrows.m_oMyTeam)
                    {
                        foreach (PlayerEntity oPlayerEntity in oTeam.m_aoPlayers)
                        {
                            // FORCE ALL Non-Thrower players to look straight on so they are ready to Receive Passes in throw ins
                            if (oPlayerEntity != _oPlayerThrows)
                            {
                                // Each teammate other than the thrower is turned to face the
                                // throw-in spot.
                                oPlayerEntity.setWantedForward(m_v3Position - oPlayerEntity.transform.position, true);
                            }    
                        }
                    }
                }
            }

            for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; i++)
            {
                PlayerEntity oPlayerEntity = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[i];
                // CPU opponents defend, CPU teammates receive, and human-controlled players are
                // free to move, as chosen in toThrowInNonThrower.
                if (oPlayerEntity != m_oPlayerThrows)
                    toThrowInNonThrower(oPlayerEntity);
            }

            if (_bForcePositions)
            {
                GameUtils.ms_oBall.takeBall(m_oPlayerThrows, true);
                toThrowInThrower();
                // Forced path: the ball is handed over at once, so the reach-position and
                // take-ball steps are skipped.
                CurrentAction = waitPass;
            }
            else
            {
                m_oPlayerThrows.goToAndWait(m_v3Position, false, m_oPlayerThrows.getMaxSpeed(), true);
                // Normal path: the steps run waitingThrowerReachPosition, waitingThrowerTakesBall,
                // waitPass, a kick step, checkPassEnd and then deactivate.
                CurrentAction = waitingThrowerReachPosition;
            }

            if (_bForcePositions)
            {
                SceneSingleton<CameraManager>.Instance.m_oGameplayCamera.teleportCameraToBall();
            }
        }

        /// <summary>
        /// Re-applies the throw-in role for one player. The thrower re-enters its throw-in state
        /// only while it owns the ball, and any other player gets the non-thrower role again.
        /// </summary>
        public void updatePlayerStateAfterInputDataChange(PlayerEntity _oPlayerEntity)
        {
            if (_oPlayerEntity == m_oPlayerThrows)
            {
                if (m_oBall.PlayerOwner == _oPlayerEntity)
                    toThrowInThrower();
            }
            else
            {
                toThrowInNonThrower(_oPlayerEntity);
            }
        }

        void waitingThrowerReachPosition()
        {
            // Arrival is detected by the thrower going idle after the walk started by goToAndWait
            // in setup.
            if (m_oPlayerThrows.isInIdle())
            {
                m_oPlayerThrows.stop();
                m_oBall.takeBall(m_oPlayerThrows, true);
                toThrowInThrower();
                CurrentAction = waitingThrowerTakesBall;
            }
        }

        void waitingThrowerTakesBall()
        {
            if (m_oPlayerThrows.hasTheBall())
            {
                CurrentAction = waitPass;
                // The wait timer restarts once the ball is in hand, so the timeout counts from
                // that moment.
                resetLaunchTime();
            }
        }

        void waitPass()
        {
            // The action1 press counts only for a human-controlled thrower. A started pass, the
            // wait timeout or that press moves the chain on.
            bool bLeftTrigger = !m_oPlayerThrows.isCpuControlled() && m_oPlayerThrows.getActionDown("action1");
            if (m_oPlayerThrows.isInPass() || isWaitTimeCompleted() || bLeftTrigger)
            {
                // A CPU-only team skips toPass and goes straight to checking for the pass, while a
                // team with a human calls toPass first.
                if (m_oPlayerThrows.m_oMyTeam.isCpuOnlyTeam())
                    CurrentAction = doKickAI;
                else
                    CurrentAction = doKickHuman;
            }
        }

        void doKickAI()
        {
            CurrentAction = checkPassEnd;
        }

        void doKickHuman()
        {
            m_oPlayerThrows.toPass();
            CurrentAction = checkPassEnd;
        }

        void checkPassEnd()
        {
            // The pass counts as done once the ball has any velocity, and until then this step
            // repeats every frame.
            if (!m_oBall.m_v3Velocity.isZero())
            {
                m_oBall.resetFormationPosition();
                m_oPlayerThrows.m_bKeepInsideField = true;
                CurrentAction = deactivate;
            }
        }

        void toThrowInThrower()
        {
            // CPU throwers enter the passing variant of the throw-in, and humans enter the plain
            // one.
            if (m_oPlayerThrows.isCpuControlled())
                m_oPlayerThrows.toThrowInPassing();
            else
                m_oPlayerThrows.toThrowIn();
        }

        void toThrowInNonThrower(PlayerEntity _oPlayerEntity)
        {
            if (_oPlayerEntity.isCpuControlled())
            {
                if (_oPlayerEntity.m_oMyTeam != m_oPlayerThrows.m_oMyTeam)
                    _oPlayerEntity.toThrowInDefending();
                else
                    _oPlayerEntity.toThrowInReceiving();
            }
            else
            {
                _oPlayerEntity.toMove(false);
            }
        }

        public override void deactivate()
        {
            base.deactivate();

            cancelSequenceIfNeeded();
        }

        public void cancelSequenceIfNeeded()
        {
            // Guarded by IsSequenceRunning, so any call after the first, such as the one from
            // deactivate, changes nothing.
            if (IsSequenceRunning)
            {
                IsSequenceRunning = false;
                m_oPlayerThrows.m_bBlockChangeFocus = false;
                m_oPlayerThrows.m_bAllowCombat = true;
            }
        }
    }
}
