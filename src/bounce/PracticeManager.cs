/*
 * Runs practice mode as a state machine on top of the normal gameplay loop. activate prepares the
 * players, team avatars, the user's start position and the camera, hides the ball and starts the
 * practice state chosen in GameCommon. update, lateUpdate and fixedUpdate forward to
 * GameplayManager, and update also records completion once the practice reaches its last child
 * state. Steps pause play through WaitPracticePlayerInput; updatePracticeInPause then polls for
 * the awaited input and runs the stored callback.
 */
using System;
using System.Collections.Generic;
using Rewired;
using RTLTMPro;
using UnityEngine;

namespace bounce
{
    public class PracticeManager : StateMachineSingleton<PracticeManager>
    {
        /// <summary>
        /// Maps each practice type to its root state; startPractice looks entries up here.
        /// </summary>
        [SerializeField] List<PracticeState> m_aoPracticeStates = new List<PracticeState>();
        [SerializeField] Transform m_trPlayerInitialPos;
        /// <summary>
        /// Built in activate for team 0's first player; PracticeFakePause steps use it to switch
        /// that player into a mechanic.
        /// </summary>
        public FakePauseMapping m_oFakePauseMapping;

        [NonSerialized] public PlayerEntity m_oPlayer;

        private bool m_bIsInFakePause;

        /// <summary>
        /// Raised by PracticePass while its step is active, and cleared when that step or this
        /// manager deactivates.
        /// </summary>
        public bool m_bAllowMultiPass;

        /// <summary>
        /// The request stored by WaitPracticePlayerInput; updatePracticeInPause reads its input
        /// name and callback.
        /// </summary>
        PracticeFakePause m_oFakePause;

        // The practice running, until it is completed.
        State m_oPractice;
        
        public bool IsInFakePause => m_bIsInFakePause;

        /// <summary>
        /// Each value is a separate bit, for example PASS is 8 and BLOCKDUNK is 16.
        /// FakePauseMapping keys on single values, so a combination such as PASS | REBOUND (9)
        /// finds no action.
        /// </summary>
        public enum eFakePauseToState
        {
            REBOUND = 1 << 0,
            INTERCEPT = 1 << 1,
            JUMPBLOCKSHOT = 1 << 2,
            PASS = 1 << 3,
            BLOCKDUNK = 1 << 4,
            PALM = 1 << 5,
            SHOOT_PASS = 1 << 6,
        }

        [Serializable]
        public class PracticeState
        {
            public ePractice m_ePractice;
            public State m_oState;
        }

        /// <summary>
        /// Gives team 0's first player all mechanics back, then releases the ball, hands it to that
        /// player and puts the player into the move-with-ball state.
        /// </summary>
        public void AllowShit()
        {
            StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0].m_aoPlayers[0].allowMechanics();
            GameUtils.ms_oBall.releaseBall();
            GameUtils.ms_oBall.takeBall(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0].m_aoPlayers[0], true);
            StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0].m_aoPlayers[0].toMoveBall(false);
        }

        public class PracticeFakePause
        {
            public Action m_oUnPauseAction;
            public string m_sInputToWait;
            public PracticeFakePause(string sInputToWait, Action oOnUnPauseAction)
            {
                m_sInputToWait = sInputToWait;
                m_oUnPauseAction = oOnUnPauseAction;
            }
        }

        public class FakePauseMapping
        {
            Dictionary<eFakePauseToState, Action> m_aoMapping = new Dictionary<eFakePauseToState, Action>();

            public FakePauseMapping(PlayerEntity oPlayer)
            {
                m_aoMapping.Add(eFakePauseToState.PASS, oPlayer.toPass);
                m_aoMapping.Add(eFakePauseToState.REBOUND, oPlayer.toRebound);
                m_aoMapping.Add(eFakePauseToState.JUMPBLOCKSHOT, oPlayer.toJumpBlockShot);
                m_aoMapping.Add(eFakePauseToState.INTERCEPT, oPlayer.toIntercept);
                m_aoMapping.Add(eFakePauseToState.BLOCKDUNK, oPlayer.toJumpBlockDunk);
                m_aoMapping.Add(eFakePauseToState.PALM, oPlayer.m_oPlayerJumpBlockDunk.ToPalm);
                m_aoMapping.Add(eFakePauseToState.SHOOT_PASS, oPlayer.m_oPlayerShoot.pass);
            }

            /// <summary>
            /// Unknown keys are ignored and null actions are skipped, so an unmapped value does
            /// nothing.
            /// </summary>
            public void playerTo(eFakePauseToState eMechanic)
            {
                Action oAction;

                if (m_aoMapping.TryGetValue(eMechanic, out oAction))
                {
                    oAction?.Invoke();
                }
            }
        }

        public void setFakePause(bool b)
        {
            m_bIsInFakePause = b;
        }

        /// <summary>
        /// Fires the same signal as WaitPracticePlayerInput, but without setting the pause flag or
        /// storing a request.
        /// </summary>
        public void TestPracticePause()
        {
            SignalBus.FireWithArgs(new SignalBusStringEvent("PracticeFakePause"));
        }

        public override void activate()
        {
            base.activate();

            // Rebuilt on each activation, with its actions bound to this player's methods.
            m_oFakePauseMapping = new FakePauseMapping(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0].m_aoPlayers[0]);

            for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; i++)
            {
                StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[i].gameObject.SetActive(true);
            }

            // For each menu team, avatars from the selected BasketTeam are assigned slot by slot,
            // and each player is initialized after it gets its avatar.
            for (int i = 0; i < StateMachineSingleton<MenuManager>.Instance.m_aoTeams.Count; i++)
            {
                BasketTeam oTeam;

                if (i == 0)
                {
                    // Team 0 uses the saved favourite team; team 1 uses id -1, or -2 when the
                    // favourite is -1 itself.
                    oTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam);
                }
                else
                {
                    oTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam == -1 ? -2 : -1);
                }

                for (int j = 0; j < StateMachineSingleton<MenuManager>.Instance.m_aoTeams[i].m_aoPlayers.Length; j++)
                {
                    PlayerEntity oPlayer = StateMachineSingleton<MenuManager>.Instance.m_aoTeams[i].m_aoPlayers[j];

                    oTeam.setAvatar(j, oPlayer.m_oAvatar);
                    oPlayer.initialize();
                }
            }

            m_oPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[0];

            m_oPlayer.transform.position = m_trPlayerInitialPos.position;
            m_oPlayer.lookAt(StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform.position);

            m_oPlayer.m_oPlayerVisual.showAwardsBall(false,true);                

            GameUtils.ms_oBall.gameObject.SetActive(false);

            StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_fPossessionTime = float.MinValue;

            startPractice(SceneSingleton<GameCommon>.Instance.m_ePractice);

            ePractice eCurrentPractice = SceneSingleton<GameCommon>.Instance.m_ePractice;

            // Only the PRO practice keeps the success counter; every other practice hides it.
            if (eCurrentPractice != ePractice.PRO)
            {
                SceneSingleton<InGameUI>.Instance.updateSuccesCounter(false, "");
            }

            SceneSingleton<CameraManager>.Instance.m_oGameplayCamera.teleportCameraToBall();
            // FREE practice uses the default camera getter; every other practice uses
            // PracticeModePositionGetter.
            SceneSingleton<CameraManager>.Instance.m_oGameplayCamera.SwitchPositionGetter(eCurrentPractice == ePractice.FREE
                ? new CameraBehaviourChangeEvent(null, true)
                : new CameraBehaviourChangeEvent(new PracticeModePositionGetter(), false));

            for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.GetPlayerEntities().Count; i++)
            {
                StateMachineSingleton<GameplayManager>.Instance.GetPlayerEntities()[i].m_oEntityUI.showPlayerHeadIndicators(false);
            }
        }

        /// <summary>
        /// The pause flag is set and the request stored before the signal fires.
        /// updatePracticeInPause reads m_oFakePause, so this must have been called at least once
        /// before that runs.
        /// </summary>
        public void WaitPracticePlayerInput(PracticeFakePause oFakePause)
        {
            m_bIsInFakePause = true;
            m_oFakePause = oFakePause;

            SignalBus.FireWithArgs(new SignalBusStringEvent("PracticeFakePause"));
        }

        public void updatePracticeInPause()
        {
            // The pause action is checked first, so in a frame where both are pressed the awaited
            // input is ignored.
            if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("pause"))
            {
                SignalBus.FireWithArgs(new SignalBusStringEvent("pause"));
            }
            else
            {
                if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, m_oFakePause.m_sInputToWait))
                {
                    // The flag is cleared and unPauseFake fired before the callback runs, so the
                    // callback sees an unpaused practice and may start a new fake pause.
                    m_bIsInFakePause = false;
                    SignalBus.FireWithArgs(new SignalBusStringEvent("unPauseFake"));
                    m_oFakePause.m_oUnPauseAction.Invoke();
                }
            }
        }

        public override void update()
        {
            base.update();

            // The practice's last state is its end: reaching it completes the practice.
            State oStep = m_oPractice?.getActiveChildState();
            // m_oPractice is null before startPractice and after completion, so this block runs at
            // most once per started practice.
            if (oStep != null && oStep == m_oPractice.m_aoChildStates[m_oPractice.m_aoChildStates.Count - 1])
            {
                m_oPractice = null;
                // These flags are only ever set here, never cleared: finishing ROOKIE sets
                // m_bPracticeCompleted and leaves the pro flag as it was.
                SaveManager.saveData.m_bPracticeCompleted |= SceneSingleton<GameCommon>.Instance.m_ePractice == ePractice.ROOKIE;
                SaveManager.saveData.m_bPraticeProCompleted |= SceneSingleton<GameCommon>.Instance.m_ePractice == ePractice.PRO;
                StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.MADE_IT_TO_THE_LEAGUE);
                SaveManager.save();
            }

            StateMachineSingleton<GameplayManager>.Instance.updateGameplay();

            if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("pause"))
            {
                SceneSingleton<EventManager>.Instance.TriggerEvent("PauseGame");
            }
        }

        public override void lateUpdate()
        {
            base.lateUpdate();
            StateMachineSingleton<GameplayManager>.Instance.lateUpdateGameplay();
        }

        public override void fixedUpdate()
        {
            base.fixedUpdate();
            StateMachineSingleton<GameplayManager>.Instance.fixedUpdateGameplay();
        }

        public void startPractice(ePractice _ePractice)
        {
            // Each practice type needs an entry. With none, Find returns null and the next line
            // throws a NullReferenceException.
            PracticeState oPracticeState = m_aoPracticeStates.Find(oPractice => oPractice.m_ePractice == _ePractice);

            m_oPractice = oPracticeState.m_oState;
            m_oPractice.changeToMe();
        }

        public override void deactivate()
        {
            base.deactivate();

            SceneSingleton<InGameUI>.Instance.CleanPracticeObjects();

            StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_bMatchFinished = true;

            SceneSingleton<CombatManager>.Instance.ClearNonCombatPlayers();

            m_bAllowMultiPass = false;

            foreach (PlayerEntity oPlayer in StateMachineSingleton<MenuManager>.Instance.m_aoPlayers)
            {
                // Each menu player is moved 1000 units along x, released from the ball, reset and
                // put back under CPU control.
                oPlayer.transform.position = Vector3.right * 1000;
                oPlayer.onReleaseBall();
                oPlayer.resetPlayer();
                oPlayer.setCpuControl();
                oPlayer.m_bAllowBallGrab = true;
                oPlayer.m_oPlayerShoot.FlipCourtPosition = false;
            }
            SceneSingleton<CameraManager>.Instance.m_oGameplayCamera.SwitchPositionGetter(new CameraBehaviourChangeEvent(null, true));
        }
    }
}
