/*
 * Runs one basketball player on the court: its motion, facing, stamina, input and the switching
 * between its gameplay states. Each state is a child component. The to* methods enter a state
 * through changeToMe, and the is* queries check whether that state is active and enabled. Movement
 * keeps a 2D XZ velocity that the acceleration and deceleration helpers shape. The same helpers
 * are reused by timeToReachTarget, which sets m_bSimulating, steps a copy of the motion at the
 * fixed timestep and then restores the real velocity. The per-frame update refreshes the UI,
 * intensity drift, CPU difficulty, facing, sprint stamina and the collider re-enable timer. The
 * IsBest* queries scan the whole team so that only one teammate takes each role.
 */
using UnityEngine;
using System;

namespace bounce
{
    /** 
    *	Representation of the player entities on the map.
    */
    public class PlayerEntity : GameEntity, System.IComparable<PlayerEntity>
    {
        /// <summary>
        /// Bits 0, 1 and 2 set, so the value is 7.
        /// </summary>
        public const int MASK_ALL_PLAYERS = (1 << 0) | (1 << 1) | (1 << 2);
        /// <summary>
        /// Matches the -1 literal that isHuman, isCpuControlled and setCpuControl test and write
        /// for m_iPlayerId.
        /// </summary>
        public const int CPU_CONTROL = -1;

        /// <summary>
        /// Pulled back toward 1 each frame by updateBasePlayerIntensity, so any value set through
        /// setBasePlayerIntensity is temporary.
        /// </summary>
        [System.NonSerialized]
        public float m_fBaseIntensityMultiplier = 1f;
        /// <summary>
        /// Units per second of drift back to 1. At 0.1, a multiplier set to 0.5 takes 5 seconds to
        /// return to 1.
        /// </summary>
        float m_fBaseIntensityRestoreSpeed = 0.1f;
        /// <summary>
        /// Seconds of moving sprint that drain stamina from 1 to 0. updateSprint divides by it, so
        /// a value of 4 drains 0.25 per second and zero is not a usable value.
        /// </summary>
        [SerializeField]
        public float f_MaxSprintTime;
        /// <summary>
        /// Seconds to refill stamina from 0 to 1 while not sprint-moving. A value of 8 restores
        /// 0.125 per second, and updateSprint divides by it.
        /// </summary>
        [SerializeField]
        private float f_RecoverFullStaminaTime;
        [SerializeField]
        private StateVisualDebug m_oVisualDebugState;
        [System.NonSerialized]
        public bool m_bAllowBallGrab = true;

        private bool m_bUpdateFacing = true;

        /// <summary>
        /// -1 marks CPU control. Any other value is the id passed to RewiredManager for input and
        /// to the team for match stats.
        /// </summary>
        public int m_iPlayerId;

        [System.NonSerialized]
        public bool m_bStandardOrEvo = true;
        [System.NonSerialized]
        public bool m_bSprintToggle = true;
        /// <summary>
        /// Kept in [0, 1] by the clamps in updateSprint. The stamina bar shows 1 minus this value.
        /// </summary>
        [SerializeField]
        float m_fStamina = 1f;
        [System.NonSerialized]
        public bool m_bKeepInsideField = true;
        [System.NonSerialized]
        public bool m_bAllowCombat = true;

        [System.NonSerialized]
        public Animator m_oAnimator;
        public Transform m_oVisual;
        [System.NonSerialized]
        public Transform m_oBallAnchor;
        /// <summary>
        /// Time.time before which canTouchBall returns false. It starts at float.MinValue, so a
        /// fresh player is never blocked.
        /// </summary>
        float m_fAvoidGettingBallUntilTime = float.MinValue;

        /// <summary>
        /// Raw movement input. CPU players read it as is, while getInputVector applies a dead zone
        /// and a camera transform for humans.
        /// </summary>
        public FENVERIXVector2 m_vMoveVector;

        public PlayerStats m_oStats;

        public AIHelper m_oAIoptions;

        readonly AIDifficultyState m_oAIDifficultyState = new AIDifficultyState();
        /// <summary>
        /// Degrees compared with the absolute signed angle between velocity and the direction to
        /// the target in updateVelocityToPoint, before the overshoot braking branch is taken.
        /// </summary>
        float m_fMaxVelocityAngleToBall = 360;

        /// <summary>
        /// Holds the one pending delayed transition. It is written by changeStateDelayed and by
        /// toCover with a delay, read by isReceivingDelayed and emptied by clearPendingTransitions.
        /// </summary>
        [SerializeField]
        ChangeStateDelayed m_oChangeDelayed;

        [SerializeField] public PlayerColliders m_oPlayerColliderJump;
        [SerializeField] public PlayerColliders m_oPlayerColliderIntercept;

        [SerializeField] public GameObject m_oSprintVFX;
        [SerializeField] public GameObject m_oSprintTrailVFX;
        [SerializeField] public GameObject m_oPlayerCollider;
        [SerializeField] public PlayerRendererController m_oPlayerRendererController;
        [SerializeField] public PlayerBallRotator m_oPlayerBallRotator;
        [SerializeField] public Animator m_oFaceAnimator;
        [SerializeField] public SuperAvatar m_oAvatar;
        [SerializeField] public PlayerVisual m_oPlayerVisual;
        [System.NonSerialized]
        public PlayerVisualCharacter m_oPlayerVisualCharacter;

        [System.NonSerialized]
        public Vector2 m_vVelocity = Vector2.zero;

        [System.NonSerialized]
        public string m_sLastActionPressed;

        [System.NonSerialized]
        public TeamEntity m_oMyTeam;
        [System.NonSerialized]
        public int m_iIndexInTeam;

        [System.NonSerialized]
        public int m_iTeamCollisions = 0; // so that we don't have more than two players blocked

        /// <summary>
        /// Written by onStartShoot and by onHitBall for shots and rebounds, from the player's
        /// position on the court at that moment.
        /// </summary>
        public bool LastShootIs3Point { get; private set; }

        // Inner states
        [SerializeField]
        State m_oActions;
        /// <summary>
        /// m_oPlayerIdle, m_oPlayerThrowIn, m_oGameStopped and m_oPlayerDunk are plain State
        /// objects. The typed behaviours below are reached through their m_oState field, both to
        /// enter them and to ask whether they are active.
        /// </summary>
        [SerializeField]
        public State m_oPlayerIdle;
        [SerializeField] State m_oPlayerThrowIn;
        [SerializeField] State m_oGameStopped;
        [SerializeField] PlayerJumpBall m_oPlayerJumpBall;
        [SerializeField] PlayerMove m_oPlayerMove;
        [SerializeField] PlayerMoveBall m_oPlayerMoveBall;
        [SerializeField] PlayerReceiving m_oPlayerReceiving;
        /// <summary>
        /// The two falling receiving variants are picked by the PlayerReceiving property while
        /// shooting or rebounding, instead of the standard receive.
        /// </summary>
        [SerializeField] PlayerReceiving m_oPlayerReceivingFalling;
        [SerializeField] PlayerReceiving m_oPlayerReceivingFallingRebound;
        [SerializeField] PlayerPass m_oPlayerPass;
        [SerializeField]
        public PlayerShoot m_oPlayerShoot;
        [SerializeField] State m_oPlayerDunk;
        [SerializeField]
        public PlayerSteal m_oPlayerSteal;
        [SerializeField]
        public PlayerIntercept m_oPlayerIntercept;
        [SerializeField]
        public PlayerRebound m_oPlayerRebound;
        [SerializeField]
        public PlayerJumpBlock m_oPlayerJumpBlockShot;
        [SerializeField]
        public PlayerJumpBlockDunk m_oPlayerJumpBlockDunk;
        [SerializeField]
        public PlayerStunned m_oPlayerStunned;

        [SerializeField] PlayerFollowFormation m_oPlayerFollowFormation;
        [SerializeField] ReceivingThrowInBehaviour m_oPlayerThrowInReceiving;
        [SerializeField] DefendingThrowInBehaviour m_oPlayerThrowInDefending;
        [SerializeField] ThrowInPassingBehaviour m_oPlayerThrowInPassing;
        [SerializeField] PlayerLoseMarkerWithoutBallBehaviour m_oPlayerLoseMarkerWithoutBallBehaviour;

        [SerializeField] PlayerMoveBallAI m_oPlayerMoveBallAI;
        [SerializeField]
        public PlayerGoTo m_oPlayerGoTo;
        [SerializeField] PlayerGoToBall m_oPlayerGoToBall;
        [SerializeField] PlayerGoToJumpBlock m_oPlayerGoToJumpBlockShot;
        [SerializeField] PlayerCover m_oAICover;
        [SerializeField] PlayerLosingMarker m_oPlayerLosingMarker;

        /// <summary>
        /// Both rulesets are reached through the properties below, which read and replace the
        /// Ruleset on each appendix component.
        /// </summary>
        [SerializeField]
        AIRulesAgentAppendix m_oPlayerMoveWithoutBallAIRulesetAppendix;
        [SerializeField]
        AIRulesAgentAppendix m_oPlayerMoveBallAIRulesetAppendix;
        public AIRuleset PlayerMoveWithoutBallAIRulesetAppendix
        {
            get { return m_oPlayerMoveWithoutBallAIRulesetAppendix.Ruleset; }
            set { m_oPlayerMoveWithoutBallAIRulesetAppendix.Ruleset = value; }
        }
        public AIRuleset PlayerMoveBallAIRulesetAppendix
        {
            get { return m_oPlayerMoveBallAIRulesetAppendix.Ruleset; }
            set { m_oPlayerMoveBallAIRulesetAppendix.Ruleset = value; }
        }

        [SerializeField] PlayerAnimatorPlay m_oPassAnimationPlayEvent;
        /// <summary>
        /// Name of the animation played to cut a pass animation short. prepareToTakeBall plays the
        /// hashed form stored in m_iCancelPassAnimationName on the pass layer.
        /// </summary>
        [SerializeField] string m_sCancelPassAnimationName;
        /// <summary>
        /// Hidden fields read by prepareToTakeBall. The layer index is used only when this flag is
        /// true, and the state's short name hash is compared with m_iPassAnimationHash.
        /// </summary>
        [SerializeField, HideInInspector] bool m_bIsValidPassAnimationLayerIndex;
        [SerializeField, HideInInspector] int m_iPassAnimationLayerIndex;
        [SerializeField, HideInInspector] int m_iPassAnimationHash;
        [SerializeField, HideInInspector] int m_iCancelPassAnimationName;

        [System.NonSerialized]
        public ChargeBarUI m_oChargeBarUI;

        public PlayerEntityUI m_oEntityUI;

        /// <summary>
        /// Normalized XZ forward of the visual, refreshed by updateFacing. getDelayedStuff also
        /// hands it out as the direction after an automated action.
        /// </summary>
        public Vector2 m_vFacingDirection;

        public UpdateAnimationVariables m_oUpdateAnimationVariables;

        public Transform m_oLookAtBallTransform;

        [System.NonSerialized]
        public IKLookAt m_oLookAt;

        /// <summary>
        /// While set, updateFacing turns toward this transform every frame and copies the result
        /// into m_vWantedForward. While null, it turns toward m_vWantedForward.
        /// </summary>
        Transform m_oFacingTargetTransform;
        Vector3 m_vWantedForward;

        [SerializeField] GameObject m_oPassEvents;
        public DunkContainer m_oDunkContainer;

        [System.NonSerialized]
        public Vector2 m_vScreenPosition;
        [System.NonSerialized]
        public Vector2 m_vScreenPositionChargeBar;
        [System.NonSerialized]
        public Vector2 m_vScreenPositionStaminaBar;
        /// <summary>
        /// getTargetLookAt uses this direction, scaled by 10, for every hit type except shots.
        /// </summary>
        [System.NonSerialized]
        public Vector3 m_vSavedHitDirection; // saved in case of joystick release 

        /// <summary>
        /// True only inside timeToReachTarget's stepping loop. It switches GetCurrentDeltaTime from
        /// the frame delta to the fixed delta so the simulated steps match the fixed interval used
        /// there.
        /// </summary>
        bool m_bSimulating = false;

        [System.NonSerialized]
        [Header("AI stuff")]
        public bool m_bAISprint;

        [System.NonSerialized]
        public float m_fDistanceToShot;

        /// <summary>
        /// Compared with Time.time by justDribbled, which counts a dribble as recent for 5 seconds.
        /// </summary>
        float m_fLastDribbledTime;

        /// <summary>
        /// Started by justStolen with the steal-and-hit cooldown from stats. canShootAfterSteal
        /// reads it.
        /// </summary>
        Timer m_oShootAfterStealTimer;

        [System.NonSerialized]
        public bool m_bInContact;

        [System.NonSerialized]
        public BasketTeam.TeamMember m_oConfig;

        [System.NonSerialized]
        public Vector2 m_vScreenPositionZoneIndicator;

        [System.NonSerialized]
        public Vector3 m_vShotPosition;
        [System.NonSerialized]
        public float m_fShotClockLeft;
        [System.NonSerialized]
        public int m_iBonus;

        [System.NonSerialized]
        public bool m_bBlockChangeFocus = false;

        /// <summary>
        /// The rival covering this player. GetCovererRival returns it, and
        /// GetReceivedCoverIntensity reads its cover intensity, giving 0 while it is null.
        /// </summary>
        [System.NonSerialized]
        public PlayerEntity m_oCoverer = null;

        /// <summary>
        /// m_bBodyHit and m_iBodyHitFrame together make a short-lived pushed flag, checked by
        /// isBodyHit.
        /// </summary>
        bool m_bBodyHit = false;
        int m_iBodyHitFrame;
        /// <summary>
        /// Buffered shot and pass presses that callers set, query and clear through the *Stored
        /// methods.
        /// </summary>
        bool m_bShotStored = false;
        bool m_bPassStored = false;
        /// <summary>
        /// Seconds left before updateCollider turns the player collider back on. Zero or below
        /// means no timed re-enable is pending.
        /// </summary>
        float m_fColliderDisabledTime = 0f;

        // to put a visual representation of the ball in hands on the extremity of a player's hand
        public Transform m_oParentBackup;

        [NonSerialized]
        public PlayerDunk m_oCurrentDunk;
        public GameObject m_oReceivingBallEvent;
        public GameObject m_oBlockEvent;
        public GameObject m_oStealEvent;
        public GameObject m_oInterceptEvent;
        public GameObject m_oMoveBallEvent;
        public GameObject m_oShootSuccesfulEvent;
        public GameObject m_oShootFailedEvent;
        public GameObject m_oShootBlockedEvent;
        public GameObject m_oReboundEvent;
        public GameObject m_oMovementEvent;

        /// <summary>
        /// Bitmask of forbidden mechanics, so a set bit blocks that mechanic. NONE allows
        /// everything. isMechanicAllowed and the forbid and allow methods edit and test it.
        /// </summary>
        eMechanics m_eForbiddenMechanics = eMechanics.NONE;

        [System.NonSerialized]
        public bool m_bReceiving;

        public AIDifficulty DifficultyStats
        {
            get { return m_oAIDifficultyState.DifficultyStats; }
            set { m_oAIDifficultyState.DifficultyStats = value; }
        }

        public eMechanics PlayerMechanics
        {
            get { return m_eForbiddenMechanics; }
            set { m_eForbiddenMechanics = value; }
        }

        public AIDifficultyState DifficultyState
        {
            get { return m_oAIDifficultyState; }
        }

        public PlayerReceiving PlayerReceiving
        {
            // Shooting takes precedence: outside shoot and rebound the standard receive state is
            // used, during a shoot the falling one, and otherwise (rebounding only) the
            // falling-rebound one.
            get { return (!isInShoot() && !isInRebound()) ? m_oPlayerReceiving : (isInShoot() ? m_oPlayerReceivingFalling : m_oPlayerReceivingFallingRebound); }
        }

        public Vector3 GetPlayerEntityPosition()
        {
            return m_oVisual.position;
        }

        public Vector3 GetFormationPosition()
        {
            return m_oMyTeam.getFormationDestinationPosition(m_iIndexInTeam);
        }

        public Vector2 GetGoToDestination()
        {
            return m_oPlayerGoTo.Destination;
        }

        public int GetPlayingTeamIndex()
        {
            return m_oMyTeam.m_iTeamIndex;
        }

        public float GetPassTime()
        {
            return m_oPlayerPass.PassTime;
        }

        public PlayerEntity GetPassTarget()
        {
            // During an active pass this is the pass's chosen target. Otherwise GameUtils computes
            // the target the pass would pick now.
            return isInPass() ? m_oPlayerPass.Target : GameUtils.getPassTarget(this);
        }

        public PlayerEntity GetTargetRival()
        {
            // Null unless the cover state is active, so a stale target from an earlier cover is
            // not reported.
            return isInCover() ? m_oAICover.TargetRival : null;
        }

        public PlayerEntity GetCovererRival()
        {
            return m_oCoverer;
        }

        public void SetTargetRival(PlayerEntity _oRival)
        {
            m_oAICover.TargetRival = _oRival;
        }

        public Vector2 GetLastDestinationPosition()
        {
            return m_oAICover.LastDestinationPosition;
        }

        public Vector2 GetRivalCoverPosition(PlayerEntity _oRival, float _fDeltaTime)
        {
            return m_oAICover.getTargetPosition(_oRival, _fDeltaTime);
        }

        public PlayerEntity GetThrowInTarget()
        {
            // Non-null only for the current throw-in thrower. Humans get the regular pass target
            // and CPU players the throw-in passing behaviour's target.
            return StateMachineSingleton<GameplayManager>.Instance.getThrowInThrower() == this ? (isHuman() ? GameUtils.getPassTarget(this) : m_oPlayerThrowInPassing.Target) : null;
        }

        public Vector3 GetOffsetBallPosition(Vector3 _v3BallPosition)
        {
            // Only CPU players get the team AI offset applied to the ball position. Humans receive
            // the position unchanged.
            return !isHuman() ? TeamAI.getOffsetBallPosition(m_oMyTeam, _v3BallPosition) : _v3BallPosition;
        }

        public float GetReceivedCoverIntensity()
        {
            PlayerEntity oPlayerEntity = GetCovererRival();
            return (oPlayerEntity == null) ? 0f : oPlayerEntity.m_oAICover.Intensity;
        }

        /// <summary>
        /// Scans every teammate, itself included, and skips the ball owner and anyone in an
        /// uninterruptable state. The lowest lose-marker score wins, and the strict less-than keeps
        /// the earlier array entry on ties. For example, scores 3, 1.5 and 1.5 elect the second
        /// player. The method returns true only when this player is the winner, so it is false when
        /// no one qualifies.
        /// </summary>
        public bool IsBestLoseMarkerWithoutBall()
        {
            // Compare player like in weight comparer
            PlayerEntity oBestPlayerEntityCandidate = null;
            float fBestScore = float.PositiveInfinity;

            PlayerEntity oPlayerOwner = GameUtils.ms_oBall.PlayerOwner;
            foreach (PlayerEntity oPlayerEntity in m_oMyTeam.m_aoPlayers)
            {
                if (oPlayerEntity != oPlayerOwner && !oPlayerEntity.IsInUninterruptableState())
                {
                    float fScore = oPlayerEntity.m_oPlayerLoseMarkerWithoutBallBehaviour.getLoseMarkerScore();
                    if (fScore < fBestScore)
                    {
                        oBestPlayerEntityCandidate = oPlayerEntity;
                        fBestScore = fScore;
                    }
                }
            }

            return oBestPlayerEntityCandidate == this;
        }

        /// <summary>
        /// Applies only while an opposing ball owner is dunking. Among teammates not in an
        /// uninterruptable state, only those whose jump-block-dunk reports they can reach the ball
        /// are scored, and the lowest reported score wins.
        /// </summary>
        public bool IsBestDunkBlocker()
        {
            PlayerEntity _oDunker = GameUtils.ms_oBall.PlayerOwner;
            if (_oDunker == null || _oDunker.m_oMyTeam == m_oMyTeam || !_oDunker.isInDunk())
            {
                return false;
            }

            // Compare player like in weight comparer
            PlayerEntity oBestPlayerEntityCandidate = null;
            float fBestScore = float.PositiveInfinity;
            foreach (PlayerEntity oPlayerEntity in m_oMyTeam.m_aoPlayers)
            {
                if (!oPlayerEntity.IsInUninterruptableState())
                {
                    float fScore;
                    if (oPlayerEntity.m_oPlayerJumpBlockDunk.checkCanReachBall(_oDunker, out fScore))
                    {
                        if (fScore < fBestScore)
                        {
                            oBestPlayerEntityCandidate = oPlayerEntity;
                            fBestScore = fScore;
                        }
                    }
                }
            }

            return oBestPlayerEntityCandidate == this;
        }

        /// <summary>
        /// Same selection as above, using each teammate's go-to-ball score. The ball owner and busy
        /// players are excluded, so exactly one free teammate is elected when any exists.
        /// </summary>
        public bool IsBestGoToBallCandidate()
        {
            // Compare player like in weight comparer
            PlayerEntity oBestPlayerEntityCandidate = null;
            float fBestScore = float.PositiveInfinity;

            PlayerEntity oPlayerOwner = GameUtils.ms_oBall.PlayerOwner;
            foreach (PlayerEntity oPlayerEntity in m_oMyTeam.m_aoPlayers)
            {
                if (oPlayerEntity != oPlayerOwner && !oPlayerEntity.IsInUninterruptableState())
                {
                    float fScore = oPlayerEntity.m_oPlayerGoToBall.getGoToBallCandidateScore();
                    if (fScore < fBestScore)
                    {
                        oBestPlayerEntityCandidate = oPlayerEntity;
                        fBestScore = fScore;
                    }
                }
            }

            return oBestPlayerEntityCandidate == this;
        }

        /// <summary>
        /// The score is nullable. Comparing a null score with a float is false, so players without
        /// a score are skipped, and the cast below only ever sees a value.
        /// </summary>
        public bool IsBestPassInterceptionCandidate()
        {
            // Compare player like in weight comparer
            PlayerEntity oBestPlayerEntityCandidate = null;
            float fBestScore = float.PositiveInfinity;

            PlayerEntity oPlayerOwner = GameUtils.ms_oBall.PlayerOwner;
            foreach (PlayerEntity oPlayerEntity in m_oMyTeam.m_aoPlayers)
            {
                if (oPlayerEntity != oPlayerOwner && !oPlayerEntity.IsInUninterruptableState())
                {
                    float? fScore = oPlayerEntity.m_oPlayerIntercept.getScore();
                    if (fScore < fBestScore)
                    {
                        oBestPlayerEntityCandidate = oPlayerEntity;
                        fBestScore = (float)fScore;
                    }
                }
            }

            return oBestPlayerEntityCandidate == this;
        }

        /// <summary>
        /// Only CPU-controlled teammates other than the ball owner compete here, on their dunk
        /// score. A null dunk score drops out the same way as in the interception check.
        /// </summary>
        public bool IsBestAlleyOopAICandidate()
        {
            // Compare player like in weight comparer
            PlayerEntity oBestPlayerEntityCandidate = null;
            float fBestScore = float.PositiveInfinity;

            PlayerEntity oPlayerOwner = GameUtils.ms_oBall.PlayerOwner;
            foreach (PlayerEntity oPlayerEntity in m_oMyTeam.m_aoPlayers)
            {
                if (oPlayerEntity != oPlayerOwner && oPlayerEntity.isCpuControlled() && !oPlayerEntity.IsInUninterruptableState())
                {
                    float? fScore = oPlayerEntity.m_oDunkContainer.getDunkScore();
                    if (fScore < fBestScore)
                    {
                        oBestPlayerEntityCandidate = oPlayerEntity;
                        fBestScore = (float)fScore;
                    }
                }
            }

            return oBestPlayerEntityCandidate == this;
        }

        public bool CanSucceedJumpShotBlock(PlayerEntity _oShooter)
        {
            // The cast to PlayerJumpBlockShot assumes the serialized jump-block component is of
            // that type. The state check runs first, so canSucceed is only asked while the jump is
            // active.
            return isInJumpBlockShot() && (m_oPlayerJumpBlockShot as PlayerJumpBlockShot).canSucceed(_oShooter);
        }

        public bool CanRushToSteal()
        {
            return m_oAICover.CanRushToSteal;
        }

        /// <summary>
        /// A player in any of these six states is left out of all team role elections above.
        /// </summary>
        public bool IsInUninterruptableState()
        {
            return isInShoot() || isInDunk() || isInJumpBlockShot() || isInJumpBlockDunk() || isInSteal() || isStunned();
        }

        public bool IsInCanReceiveState()
        {
            // Shooting and rebounding are allowed here, since the PlayerReceiving property
            // provides falling variants for them.
            return !isInDunk() && !isInSteal() && !isStunned();
        }

        public float GetPlayerStamina()
        {
            return m_fStamina;
        }

        public bool CanDunk()
        {
            return m_oDunkContainer.canDunk();
        }

        public bool ChooseDunk()
        {
            return m_oDunkContainer.chooseDunk();
        }

        public void ChooseDunkByIndex(int index)
        {
            // The index must lie within the dunk container's list.
            setDunk(m_oDunkContainer.Dunks[index]);
        }

        public void ChooseRandomDunk()
        {
            // Random.Range with ints excludes the upper bound, so every dunk in the list can be
            // chosen. With an empty list the index 0 is out of range.
            setDunk(m_oDunkContainer.Dunks[UnityEngine.Random.Range(0, m_oDunkContainer.Dunks.Count)]);
        }


        public PlayerDunk GetClosestDunk()
        {
            float fScore;
            // The distance score from getClosestDunk is discarded, and only the dunk is returned.
            return m_oDunkContainer.getClosestDunk(out fScore);
        }

        public bool SmoothAnimationSpeedValue
        {
            get
            {
                // Only a running cover can ask for smoothed animation speed. Any other state
                // reports false.
                return isInCover() && m_oAICover.SmoothAnimationSpeedValue;
            }
        }

        public Vector3 GetJumpBlockShotFinalPosition(Vector2 _v2InitialPosition, out UnityEngine.Vector3 _v3WantedBallInterceptionPoint, out bool _bCanReachInterceptionPoint)
        {
            return (m_oPlayerJumpBlockShot as PlayerJumpBlockShot).getFinalPosition(_v2InitialPosition, out _v3WantedBallInterceptionPoint, out _bCanReachInterceptionPoint);
        }

        /// <summary>
        /// The root keeps an identity local rotation, since turning is applied to m_oVisual by
        /// setForward rather than to this transform.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            // Keep the same rotation always
            transform.localRotation = Quaternion.identity;

            m_oVisualDebugState.gameObject.SetActive(false);
        }

        public override void initialize()
        {
            base.initialize();

            initializePlayer();
        }

        /// <summary>
        /// Order matters: the visual character is fetched first because the animator, ball anchor
        /// and trail link all come from it, and the look-at IK is looked up on that animator.
        /// </summary>
        public void initializePlayer()
        {
            // Fetch components
            m_oPlayerVisualCharacter = GetComponentInChildren<PlayerVisualCharacter>();
            m_oAnimator = m_oPlayerVisualCharacter.m_oAnimator;
            m_oBallAnchor = m_oPlayerVisualCharacter.m_oBallLink;

            // Attach player trail to player
            m_oSprintTrailVFX.transform.SetParent(m_oPlayerVisualCharacter.m_oTrailLink);
            m_oSprintTrailVFX.transform.localPosition = Vector3.zero;

            m_oAvatar.InitAvatar();

            m_oLookAt = m_oAnimator.GetComponent<IKLookAt>();
            m_oLookAt.setup(this);

            // Ai on by default
            m_oAIoptions.initialize();

            // Setup colliders
            m_oPlayerColliderJump.setupColliders(m_oVisual);
            m_oPlayerColliderIntercept.setupColliders(m_oVisual);

            m_oEntityUI.initialize(this);
        }
        /// <summary>
        /// Searches the children on every call instead of returning the cached m_oAnimator, so it
        /// works before initializePlayer has run.
        /// </summary>
        public Animator getAnimator()
        {
            return GetComponentInChildren<PlayerVisualCharacter>().m_oAnimator;
        }

        public Vector2 getInputVector()
        {
            // CPU input is used raw. Human input whose squared length is under the squared dead
            // zone becomes zero. For example, with a dead zone of 0.2 (squared 0.04), a stick at
            // (0.1, 0.15) has squared length 0.0325 and is ignored. Larger input is mapped into
            // world space by the camera manager.
            if (isCpuControlled())
            {
                return m_vMoveVector.get();
            }
            else
            {
                return m_vMoveVector.get().SqrMagnitude() < StateMachineSingleton<GameplayManager>.Instance.m_fMoveDeadZoneSqr ? Vector2.zero : SceneSingleton<CameraManager>.Instance.transformInputVector(m_vMoveVector.get());
            }
        }

        /// <summary>
        /// When there is no input, the fallback is the visual's forward on XZ if the flag is true,
        /// or the current velocity if it is false.
        /// </summary>
        public Vector2 getInputVectorDefault(bool _bForwardOrVelocity)
        {
            Vector2 v2 = getInputVector();
            if (UnityUtils.isZero(v2))
            {
                return _bForwardOrVelocity ? UnityUtils.toVector2xz(getForward()) : m_vVelocity;
            }
            return v2;
        }


        /// <summary>
        /// Human focus cannot move away while receiving, during a running jump ball, or while
        /// m_bBlockChangeFocus is set.
        /// </summary>
        public bool canLoseHumanControl()
        {
            return !isReceiving() && !m_oPlayerJumpBall.isEnabledAndRunning() && !m_bBlockChangeFocus;
        }

        /// <summary>
        /// Human players are sent to the move state and true is returned. CPU players are left
        /// untouched.
        /// </summary>
        public bool assureHumanControl()
        {
            if (isHuman())
            {
                toMove();
                return true;
            }
            return false;
        }

        public bool isHuman()
        {
            return m_iPlayerId != -1;
        }

        public bool isCpuControlled()
        {
            return m_iPlayerId == -1; // cpu controlled by design
        }

        /// <summary>
        /// Switching control also swaps the difficulty profile: CPU players get the current AI
        /// difficulty and humans the human difficulty.
        /// </summary>
        public void setCpuControl()
        {
            m_iPlayerId = -1;
            DifficultyStats = SceneSingleton<AIDifficultyManager>.Instance.m_oCurrentAIDifficulty;
        }

        public void setHumanControl(int _iPlayerId)
        {
            m_iPlayerId = _iPlayerId;
            DifficultyStats = SceneSingleton<AIDifficultyManager>.Instance.m_oHumanDifficulty;
        }

        public ControlledBy getControlledBy()
        {
            return isCpuControlled() ? ControlledBy.Cpu : ControlledBy.Player;
        }

        /// <summary>
        /// Rebind resets the animator to its defaults, and Update(0) evaluates that pose at once
        /// instead of on the next frame.
        /// </summary>
        public void resetAnimator()
        {
            // Clear animator
            m_oAnimator.Rebind();
            m_oAnimator.Update(0f);
        }

        /// <summary>
        /// Clears both the velocity and the stored move input, so the next frame does not
        /// re-accelerate from stale input. The animation variables are only reset when asked.
        /// </summary>
        public void stop(bool _bStopAnimation = false)
        {
            m_vVelocity = Vector2.zero;
            m_vMoveVector.setManually(Vector2.zero);
            if (_bStopAnimation)
            {
                m_oUpdateAnimationVariables.stop();
                m_oUpdateAnimationVariables.update();
            }
        }

        /// <summary>
        /// Displacement is velocity times the frame delta. For example, (3, 0) m/s at 0.02 s moves
        /// 0.06 m along x.
        /// </summary>
        public void updatePositionStep(bool _bCheckForbiddenZones = false, bool _bLargerField = false)
        {
            updatePosition(m_vVelocity * Time.deltaTime, _bCheckForbiddenZones, _bLargerField);
        }

        /// <summary>
        /// The limit applies only while the ball is in play or m_bKeepInsideField is set. A target
        /// outside the movement rectangle is clamped to it. If the player already stands outside
        /// the rectangle grown by 0.01, the result is instead the raw target nudged toward the
        /// clamped point by deltaTime times the larger of speed and 2. At speed 1 and 0.02 s that
        /// is 0.04 m per frame, so the player walks back in rather than snapping.
        /// </summary>
        public Vector2 getLimitedTargetPosition(Vector2 _v2TargetPosition, bool _bLargerField = false)
        {
            Vector2 v2WantedPosition = _v2TargetPosition;

            // Small constrain to limit the player inside the movement rectangle, in case he is not outside of it yet
            if (StateMachineSingleton<GameplayManager>.Instance.BallInPlay || m_bKeepInsideField)
            {
                Rect r = SceneSingleton<CourtManager>.Instance.m_rCourtMovement;
                if (!r.Contains(_v2TargetPosition))
                {
                    v2WantedPosition = UnityUtils.clamp(_v2TargetPosition, r);
                    Vector2 v2CurPos = UnityUtils.toVector2xz(transform.position);
                    if (!UnityUtils.expand(r, 0.01f).Contains(v2CurPos))
                    {
                        // if current position is outside the field, move as fast as possible towards it 
                        v2WantedPosition = _v2TargetPosition +
                            (v2WantedPosition - _v2TargetPosition).normalized
                                * Time.deltaTime * Mathf.Max(m_vVelocity.magnitude, 2f); ;
                    }
                }
            }
            return v2WantedPosition;
        }

        public void updatePosition(Vector2 _vDisplacement, bool _bCheckForbiddenZones = false, bool _bLargerField = false)
        {
            // A forbidden MOVE mechanic freezes position entirely, including the forbidden-zone
            // check.
            if (!isMechanicAllowed(eMechanics.MOVE))
            {
                return;
            }
            Vector2 v2CurPos = UnityUtils.toVector2xz(transform.position);

            // SLIDES
            if (_bCheckForbiddenZones)
            {
                SceneSingleton<CourtManager>.Instance.checkForbiddenZones(v2CurPos, this);
            }

            // Check if target is out of the possible field
            Vector2 v2NewTargetPosition = v2CurPos + _vDisplacement;
            Vector2 v2WantedPosition = getLimitedTargetPosition(v2NewTargetPosition, _bLargerField);

            // Update the position with safe position determined
            Vector3 v3WantedPosition = new Vector3(v2WantedPosition.x, transform.position.y, v2WantedPosition.y);
            setPosition(v3WantedPosition);
        }

        /// <summary>
        /// A negative height is logged and raised to 0, so the player never ends below the floor.
        /// </summary>
        public void setPosition(Vector3 _vPosition)
        {
            // Safety check for underground bug:
            if (_vPosition.y < 0)
            {
                Debug.LogWarning(name + ": Underground!");
                _vPosition.y = 0f;
            }

            transform.position = _vPosition;
        }

        public void setPassForcedTarget(PlayerEntity _oTarget)
        {
            m_oPlayerPass.ForcedTarget = _oTarget;
        }

        public void setFormationTargetModifier(PlayerFollowFormation.ITargetModifier _oTargetModifier)
        {
            m_oPlayerFollowFormation.CurrentTargetModifier = _oTargetModifier;
        }

        /// <summary>
        /// Convenience overload that discards the reached point.
        /// </summary>
        public bool updateVelocityToPoint(Vector2 _vCurrentPos, Vector2 _vPoint, float _fMaxSpeed, bool _bArriveStopped = true, float _fRadiusToPoint = 0f)
        {
            Vector2 vDiscard;
            return updateVelocityToPoint(_vCurrentPos, _vPoint, _fMaxSpeed, _bArriveStopped, _fRadiusToPoint, out vDiscard);
        }

        /// <summary>
        /// Steers m_vVelocity one step toward the point and returns true when the target lies
        /// within the radius of the segment from the current position to the predicted next
        /// position. The radius is raised to at least 0.03 so small targets are not stepped over
        /// back and forth. On success _vReachedPoint is that predicted position rather than the
        /// target.
        /// </summary>
        public bool updateVelocityToPoint(Vector2 _vCurrentPos, Vector2 _vPoint, float _fMaxSpeed, bool _bArriveStopped, float _fRadiusToPoint, out Vector2 _vReachedPoint)
        {
            _vReachedPoint = _vPoint;

            //avoid bounces
            if (_fRadiusToPoint < 0.03f)
            {
                _fRadiusToPoint = 0.03f;
            }

            Vector2 vToTarget = _vPoint - _vCurrentPos;

            float m = m_vVelocity.sqrMagnitude;
            float dist = vToTarget.sqrMagnitude;
            // stops to avoid overshoots
            if (UnityUtils.absolute(Utils.signedAngle(m_vVelocity, vToTarget)) > m_fMaxVelocityAngleToBall && m > dist)
            {
                updateVelocityStepDeceleratingToTarget(0, 5f, _vPoint, m_oStats.DecelerationStrong);
            }
            else if (_bArriveStopped)
            {
                // avoid overshooting movements
                if (reachTargetDecelerating(_vPoint, m_oStats.DecelerationStrong))
                {
                    updateVelocityStepDeceleratingToTarget(0, 2f, _vPoint, m_oStats.DecelerationStrong);
                }
                else
                {
                    if (dist > 0.1f * 0.1f)
                    {
                        // Top speed scales with how soon the target is reached. At max speed 5 and
                        // distance 0.5, fTime is 0.1, the factor is clamp01(0.4) = 0.4, and the
                        // speed becomes 2 m/s. Any distance of at least a quarter of the max speed
                        // keeps full speed.
                        float fTime = vToTarget.magnitude / _fMaxSpeed;
                        // we determine what top speed to use in order to reach target in thats time and stop exactly in there
                        float fMaxSpeedToReachTarget = _fMaxSpeed * Mathf.Clamp01(fTime * 4);
                        updateVelocityStepAtSpeed(vToTarget.normalized, fMaxSpeedToReachTarget);
                    }
                    else
                    {
                        updateVelocityStepDeceleratingToTarget(0, 2f, _vPoint, m_oStats.DecelerationStrong);
                    }
                }
            }
            else
            {
                // Without arrive-stopped, the player heads straight at full speed and relies on
                // the segment test below to detect passing through.
                updateVelocityStepAtSpeed(vToTarget.normalized, _fMaxSpeed);
            }

            // The prediction uses GetCurrentDeltaTime, so during simulation it matches the fixed
            // interval that timeToReachTarget advances by.
            Vector2 vFuturePos = _vCurrentPos + m_vVelocity * GetCurrentDeltaTime();
            if (Utils.getDistanceToSegment(_vPoint, _vCurrentPos, vFuturePos) < _fRadiusToPoint)
            {
                //shortcut at 1.5m/s
                if (_bArriveStopped && m_vVelocity.magnitude < 1.5f)
                {
                    m_vVelocity = Vector2.zero;
                }
                _vReachedPoint = vFuturePos;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Predicts whether braking alone carries the player through the target. It runs up to 100
        /// deceleration steps on the real velocity, and each step tests the swept segment against
        /// the radius. The velocity is restored on both exits, so the only lasting effect is the
        /// red debug lines. The lines are drawn with the frame delta, while the motion steps use
        /// GetCurrentDeltaTime.
        /// </summary>
        bool reachTargetDecelerating(Vector2 _vTarget, float _fDecelerationAmount, float _fRadius = 0.1f)
        {
            // simulate deceleration, stop when reaching target or when velocity is zero
            Vector2 vPrevVelocity = m_vVelocity;
            Vector2 vPrevPos = UnityUtils.toVector2xz(transform.position);
            Vector2 vPos = vPrevPos;
            int i; float dt = GetCurrentDeltaTime();
            float frameDeltatime = Time.deltaTime;
            for (i = 0; i < 100; i++)
            {
                updateVelocityStepDecelerating(0f, _fDecelerationAmount, dt);
                // debug
                var vLineStart = Utils.toVector3xz(vPos);
                var vLineEnd = Utils.toVector3xz(vPos + m_vVelocity * frameDeltatime);
                Debug.DrawLine(vLineStart, vLineEnd, Color.red, 0.1f);
                // /debug
                vPos += m_vVelocity * dt;
                if (Utils.getDistanceToSegment(_vTarget, vPrevPos, vPos) < _fRadius)
                {
                    m_vVelocity = vPrevVelocity;
                    return true;
                }
            }
            m_vVelocity = vPrevVelocity;
            return false;
        }

        #region acceleration / deceleration
        /// <summary>
        /// Velocity moves toward the goal velocity by at most Acceleration times the frame delta.
        /// At acceleration 10 and 0.02 s that is 0.2 m/s per frame. A remaining gap smaller than
        /// that is closed exactly, which lets a goal of zero be reached without jitter.
        /// </summary>
        public void updateVelocityStepAtSpeed(Vector2 _vWantedDirection, float _fWantedSpeed)
        {
            Vector2 v2GoalVelocity = _vWantedDirection * _fWantedSpeed;
            Vector2 v2AccelerationNeeded = v2GoalVelocity - m_vVelocity;
            float fMaxAcceleration = m_oStats.Acceleration * Time.deltaTime;

            // This is to be sure you will stop at the final point
            if (v2AccelerationNeeded.magnitude < fMaxAcceleration)
            {
                m_vVelocity = v2GoalVelocity;
            }
            else
            {
                m_vVelocity += v2AccelerationNeeded.normalized * (fMaxAcceleration);
            }
        }

        public void updateVelocityStepDecelerating()
        {
            // Brakes toward zero with the regular deceleration from stats.
            updateVelocityStepDecelerating(0, m_oStats.Deceleration);
        }

        /** _fDecelerationAmount = 1 is full stop in 1 second
         *  _fDecelerationAmount = 2 is full stop in 0.5 seconds
         *  _fDecelerationAmount = 3 is full stop in 0.33 seconds
         */
        public void updateVelocityStepDecelerating(float _fTargetSpeed, float _fDecelerationAmount, float _fDeltaTime)
        {
            // Each step removes the fraction amount times dt of the current velocity. With amount
            // 2 and dt 0.02, 4% is removed per step. If the speed drops below the target speed it
            // is scaled back up to it; with a target of 0 that never happens.
            m_vVelocity -= m_vVelocity * _fDecelerationAmount * _fDeltaTime;
            if (m_vVelocity.magnitude < _fTargetSpeed)
            {
                m_vVelocity = m_vVelocity.normalized * _fTargetSpeed;
            }
        }

        /** _fDecelerationAmount = 1 is full stop in 1 second
         *  _fDecelerationAmount = 2 is full stop in 0.5 seconds
         *  _fDecelerationAmount = 3 is full stop in 0.33 seconds
         */
        public void updateVelocityStepDecelerating(float _fTargetSpeed, float _fDecelerationAmount)
        {
            // Uses the simulation-aware delta, so the same call also works inside
            // timeToReachTarget.
            updateVelocityStepDecelerating(_fTargetSpeed, _fDecelerationAmount, GetCurrentDeltaTime());
        }

        /// <summary>
        /// Same braking as above, then the velocity direction is turned toward the target by the
        /// given degrees through Utils.rotateTowards. Zero or negative degrees skip the turn.
        /// </summary>
        void updateVelocityStepDeceleratingToTarget(float _fTargetSpeed, float _fDegreesTowardsTarget, Vector2 _vTarget, float _fDecelerationAmount)
        {
            m_vVelocity -= m_vVelocity * _fDecelerationAmount * GetCurrentDeltaTime();
            if (m_vVelocity.magnitude < _fTargetSpeed)
            {
                m_vVelocity = m_vVelocity.normalized * _fTargetSpeed;
            }

            if (_fDegreesTowardsTarget > 0)
            {
                // The direction is measured from the transform's real position, even when called
                // from a simulation that tracks its own position.
                Vector2 vToTarget = _vTarget - UnityUtils.toVector2xz(transform.position);
                m_vVelocity = Utils.rotateTowards(m_vVelocity, vToTarget, _fDegreesTowardsTarget);
            }
        }
        #endregion acceleration / deceleration

        public float getMaxSpeedWithoutBall(bool _bSprint = false)
        {
            return getMaxSpeed(false, _bSprint);
        }

        public float getMaxSpeed(bool _bHasBall = false, bool _bSprint = false)
        {
            // Speed comes from stats and depends on ball possession, sprinting and whether the
            // player is in contact (m_bInContact).
            return m_oStats.getSpeed(_bHasBall, _bSprint, m_bInContact);
        }

        /**
         * Returns player's delta time depending whether is used in simultation or actual movements
         */
        float GetCurrentDeltaTime()
        {
            // Simulation advances in fixed steps, so it must integrate with the fixed delta
            // instead of the frame delta.
            return m_bSimulating ? Time.fixedDeltaTime : Time.deltaTime;
        }
        /** not counting acceleration */
        public Vector2 getPositionInTimeV2(float _fTime)
        {
            return UnityUtils.toVector2xz(getPositionInTimeV3(_fTime));
        }

        public Vector3 getPositionInTimeV3(float _fTime)
        {
            // If the active action has an automated child state, that state predicts its own
            // position. Otherwise the position is extrapolated linearly from the current velocity.
            IPlayerAutomated oPlayerAutomated = getActiveAction()
                    .getActiveChildStateComponent<IPlayerAutomated>();

            return oPlayerAutomated == null ? (transform.position + Utils.toVector3xz(m_vVelocity) * _fTime) : oPlayerAutomated.getPositionInTime(_fTime);
        }

        /// <summary>
        /// While following a formation, a nearly stopped player (under 0.02 m/s) stays where it is.
        /// Otherwise it heads to the last formation destination. For example, a destination 4 m
        /// away at 2 m/s takes 2 s, so a 0.5 s query returns the point a quarter of the way there.
        /// Queries at or beyond 2 s return the destination itself.
        /// </summary>
        public Vector2 getPositionInTimeFormationAware(float _fTime)
        {
            Vector2 vPos;
            if (m_oPlayerFollowFormation.enabled)
            {
                if (m_vVelocity.magnitude < 0.02f)
                {
                    vPos = Utils.posXZ(transform);
                }
                else
                {
                    vPos = m_oPlayerFollowFormation.LastDestination;
                    //time to reach initial dest
                    float fTime = timeToReachTargetCheap(vPos, m_vVelocity.magnitude);
                    // If the formation destination is reached before _fTime, that destination is
                    // returned; otherwise the position is blended by the part of the way covered.
                    if (fTime > _fTime)
                    {
                        //proportionally blend position
                        vPos = Vector2.Lerp(Utils.posXZ(transform), vPos, _fTime / fTime);
                    }
                }
            }
            else
            {
                vPos = getPositionInTimeV2(_fTime);
            }
            return vPos;
        }

        /// <summary>
        /// Straight-line estimate. If an automated action is running, distance is measured from
        /// that action's final position instead of from the current position, and the result is
        /// distance divided by speed. For example, 6 m at 3 m/s gives 2 s.
        /// </summary>
        public float timeToReachTargetCheap(Vector2 _vTarget, float _fMaxSpeed, float _fPassedTime = 0)
        {
            // let's see in function of the delayed time
            float fDelayedTime = 0f;
            Vector2 vDelayedPosition = Vector2.zero;
            Vector2 vAfterDirection = Vector2.zero;
            Vector2 vPos = Utils.posXZ(transform);
            if (getDelayedStuff(out fDelayedTime, out vDelayedPosition, out vAfterDirection))
            {
                fDelayedTime = Mathf.Max(0f, fDelayedTime - _fPassedTime);
                vPos = vDelayedPosition;
            }
            return Utils.distance(vPos, _vTarget) / _fMaxSpeed;
        }

        public float timeToReachTarget(Vector2 _vTarget, float _fRadius, float _fMaxSpeed, bool _bArriveStopped = false, float _fPassedTime = 0, float _fMaxTime = -1)
        {
            Vector2 vDiscard;
            return timeToReachTarget(_vTarget, _fRadius, _fMaxSpeed, out vDiscard, _bArriveStopped, _fPassedTime, _fMaxTime);
        }

        /// <summary>
        /// Simulates the approach in fixed steps, using updateVelocityToPoint on the real velocity
        /// with m_bSimulating set, and returns the elapsed time, capped near 5 s. When an automated
        /// action is running, the start becomes its final position and the clock starts at its
        /// remaining time minus _fPassedTime. The velocity is restored at the end.
        /// </summary>
        public float timeToReachTarget(Vector2 _vTarget, float _fRadius, float _fMaxSpeed, out Vector2 _vReachedTarget, bool _bArriveStopped = false, float _fPassedTime = 0, float _fMaxTime = -1)
        {
            _vReachedTarget = _vTarget;
            Vector2 vPrevVelocity = m_vVelocity;
            // let's see in function of the delayed time
            float fDelayedTime = 0f;
            Vector2 vDelayedPosition = Vector2.zero;
            Vector2 vAfterDirection = Vector2.zero;
            Vector2 vPos = UnityUtils.toVector2xz(transform.position);
            if (getDelayedStuff(out fDelayedTime, out vDelayedPosition, out vAfterDirection))
            {
                fDelayedTime = Mathf.Max(0f, fDelayedTime - _fPassedTime);
                vPos = vDelayedPosition;
            }

            bool bReachedTarget = false;
            float fMaxTime = 5f;
            float fInterval = Time.fixedDeltaTime;
            float fTime = fDelayedTime;
            {
                // A start already within the radius returns the delay time alone and leaves the
                // reached point equal to the target.
                if (Utils.distance(_vTarget, vPos) < _fRadius)
                {
                    bReachedTarget = true;
                }
                else
                {
                    m_bSimulating = true;

                    Vector2 vPrePenaltyTarget = _vTarget;
                    float fPrePenaltyTime = 0f;
                    fTime += fInterval;
                    while (fTime < fMaxTime)
                    {
                        // With a positive time cap, passing it ends the loop. If an inexact reach
                        // was seen earlier, that first reach and its time are reported instead of
                        // the later position.
                        if (_fMaxTime > 0f && fTime > _fMaxTime)
                        {
                            if (bReachedTarget)
                            {
                                _vReachedTarget = vPrePenaltyTarget;
                                fTime = fPrePenaltyTime;
                            }
                            break;
                        }

                        if (updateVelocityToPoint(vPos, _vTarget, _fMaxSpeed, _bArriveStopped, _fRadius, out _vReachedTarget))
                        {
                            bReachedTarget = true;
                            // Without a time cap, the first reach ends the loop. With a cap, only
                            // a reach within 0.03 of the target ends it early, and a looser reach
                            // is remembered and the search goes on.
                            if (_fMaxTime < 0f || Utils.distance(_vReachedTarget, _vTarget) < 0.03f)
                            {
                                break;
                            }

                            vPrePenaltyTarget = _vReachedTarget;
                            fPrePenaltyTime = fTime;
                        }

                        vPos += m_vVelocity * fInterval;
                        fTime += fInterval;
                    }

                    m_bSimulating = false;
                }
            }

            //_vReachedTarget used in ray casting, must exist irregardless
            if (!bReachedTarget)
            {
                _vReachedTarget = vPos;
            }

            // restore used values
            m_vVelocity = vPrevVelocity;
            return fTime;
        }

        /// <summary>
        /// If EvasionUtils finds a detour point around other players, the time is the simulated
        /// time to that point plus the straight remainder to the target. Both legs use the max
        /// speed scaled by the evasion multiplier. Otherwise it is the plain simulated time.
        /// </summary>
        public float timeToReachTargetWithEvasion(Vector2 _vTarget, float _fRadius, float _fMaxSpeed, bool _bArriveStopped = false, float _fPassedTime = 0, float _fMaxTime = -1, float _fEvasionTimeOffset = 0f)
        {
            float fResult = 0f;
            Vector2 v2EvasionPoint;
            PlayerEntity oEvadingPlayer;
            if (EvasionUtils.getBestPointAroundPlayers(this, _vTarget, _fEvasionTimeOffset, out v2EvasionPoint, out oEvadingPlayer))
            {
                float fSpeed = _fMaxSpeed * EvasionUtils.getEvasionSpeedMultiplier(this, oEvadingPlayer, v2EvasionPoint, _vTarget);
                fResult = timeToReachTarget(v2EvasionPoint, _fRadius, fSpeed, _bArriveStopped, _fPassedTime, _fMaxTime);
                fResult += Utils.distance(v2EvasionPoint, _vTarget) / fSpeed;
            }
            else
            {
                fResult = timeToReachTarget(_vTarget, _fRadius, _fMaxSpeed, _bArriveStopped, _fPassedTime, _fMaxTime);
            }

            return fResult;
        }

        public override void update()
        {
            // show UI
            m_oEntityUI.gameObject.SetActive(m_oMyTeam != null && !m_oMyTeam.isCpuOnlyTeam()); // practice field? don't show the UI
            m_oEntityUI.showSelectedMarker(isHuman());

            base.update();

            m_oEntityUI.updateUI();

            updateBasePlayerIntensity();

            // DIFFICULTY
            if (!isHuman() && isMechanicAllowed(eMechanics.AI))
            {
                DifficultyState.update(Time.deltaTime);
            }

            if (m_oChargeBarUI != null)
            {
                m_oChargeBarUI.update();
            }

            if (m_bUpdateFacing)
            {
                updateFacing();
            }

            // Stamina only changes once a match state exists and has started.
            if (StateMachineSingleton<GameplayManager>.Instance.m_oMatchState != null && StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_bMatchStarted)
            {
                updateSprint();
            }

            updateCollider();

            updateDebug();

        }

        public Vector3 getLinkBallOffset()
        {
            // Offset from the player root to the ball anchor on the character's hand, in world
            // space.
            return m_oBallAnchor.position - transform.position;
        }

        /// <summary>
        /// Turning facing back on also re-parents the player to any saved parent, keeping its world
        /// position, and clears the backup.
        /// </summary>
        public void setUpdateFacing(bool _bValue)
        {
            m_bUpdateFacing = _bValue;
            if (_bValue && m_oParentBackup != null)
            {
                transform.SetParent(m_oParentBackup, true);
                m_oParentBackup = null;
            }
        }

        public Vector3 getTargetLookAt(eHitBall _eHitType)
        {
            Vector3 v3Target = Vector3.zero;
            if (_eHitType == eHitBall.Shot)
            {
                // For shots, the target is the basket-side end of the court: x is plus or minus
                // half the court size depending on team side, and y and z are 0. For other hits,
                // it is a point 10 units along the saved hit direction.
                v3Target.x = (m_oMyTeam.m_bLeftOrRightSide ? 1 : -1) * SceneSingleton<CourtManager>.Instance.m_vCourtSize.x * 0.5f;
            }
            else
            {
                v3Target = transform.position + m_vSavedHitDirection * 10;
            }
            return v3Target;
        }

        public void lookAt(Vector3 vPosition, bool _bForce = false)
        {
            setFacingMovement(true);
            // Facing movement is switched on before the wanted forward is stored. Forcing snaps
            // the visual at once instead of turning over frames.
            setWantedForward((vPosition - transform.position).normalized, _bForce);
        }
        public void setFacingMovement(bool _bValue, Transform _oFacingTargetTransform = null)
        {
            m_oUpdateAnimationVariables.setFacingMovement(_bValue);
            m_oFacingTargetTransform = _oFacingTargetTransform;
        }
        /// <summary>
        /// Passing null returns to facing movement. Passing a transform disables it and makes
        /// updateFacing track that transform.
        /// </summary>
        public void setFacingTargetTransform(Transform _oFacingTargetTransform)
        {
            setFacingMovement(_oFacingTargetTransform == null, _oFacingTargetTransform);
        }

        public Vector3 getForward()
        {
            return m_oVisual.forward;
        }

        public void setWantedForward(Vector3 _vForward, bool _bForce = false)
        {
            // Height is dropped so the player only turns around the vertical axis.
            _vForward.y = 0;
            m_vWantedForward = _vForward.normalized;
            if (_bForce)
            {
                m_oVisual.forward = _vForward;
            }
        }

        /// <summary>
        /// The turn is applied every frame through setForward at a limited rate. m_vFacingDirection
        /// is then rebuilt from the actual visual forward, not from the wanted one.
        /// </summary>
        public void updateFacing()
        {
            if (m_oFacingTargetTransform != null)
            {
                setForward(Utils.toVector3xz(Utils.posXZ(m_oFacingTargetTransform) - GameUtils.posXZ(this)));
                m_vWantedForward = m_oVisual.forward;
            }
            else
            {
                setForward(m_vWantedForward);
            }

            m_vFacingDirection = UnityUtils.toVector2xz(getForward()).normalized;
        }

        /// <summary>
        /// A zero vector stays zero after Normalize and is skipped, so a missing wanted forward
        /// keeps the current facing. Standing players (under 0.1 m/s and not shooting) turn at the
        /// static rate, and all others at the moving rate.
        /// </summary>
        void setForward(Vector3 _vForward)
        {
            _vForward.y = 0;
            _vForward.Normalize();
            if (_vForward.magnitude > 0.01f)
            {
                float fRotateSpeedDegreesPerSecond = (m_vVelocity.magnitude < 0.1f && !isInShoot()) ? m_oStats.RotateSpeedDegreesPerSecond_Static : m_oStats.RotateSpeedDegreesPerSecond_Moving;

                UnityUtils.rotateTowardsXZ(m_oVisual, _vForward, fRotateSpeedDegreesPerSecond);
            }
        }

        /// <summary>
        /// All input queries go through RewiredManager keyed by m_iPlayerId, which is -1 for CPU
        /// players.
        /// </summary>
        public bool getActionDown(string _sAction)
        {
            return SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerId, _sAction);
        }

        public bool getAction(string _sAction)
        {
            return SceneSingleton<RewiredManager>.Instance.GetAction(m_iPlayerId, _sAction);
        }

        public bool getActionUp(string _sAction)
        {
            return SceneSingleton<RewiredManager>.Instance.GetActionUp(m_iPlayerId, _sAction);
        }

        /// <summary>
        /// shotPressed reads action3 held, while getStealInput reads the press-down of the same
        /// action3.
        /// </summary>
        public bool shotPressed()
        {
            return getAction("action3");
        }

        public bool passPressed()
        {
            return getAction("action1");
        }

        /// <summary>
        /// A CPU player has no button edge. It reports its m_bAISprint flag instead.
        /// </summary>
        public bool startPressingSprint()
        {
            if (isCpuControlled())
            {
                return m_bAISprint;
            }
            else
            {
                return SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerId, "sprint");
            }
        }

        /// <summary>
        /// CPU players sprint when their AI flag is set or when an enabled party modifier forces
        /// it. Humans need the sprint button and an allowed SPRINT mechanic.
        /// </summary>
        public bool isPressingSprint()
        {
            if (isCpuControlled())
            {
                if (m_bAISprint)
                {
                    return true;
                }
                PartyModifier _oPartyModifier = SceneSingleton<PartyManager>.Instance.EnabledPartyModifier;
                return (_oPartyModifier != null && _oPartyModifier.isForcedSprint(this));
            }
            else
            {
                return isMechanicAllowed(eMechanics.SPRINT) && SceneSingleton<RewiredManager>.Instance.GetAction(m_iPlayerId, "sprint");
            }
        }

        public bool stopPressingSprint()
        {
            if (isCpuControlled())
            {
                return m_bAISprint;
            }
            else
            {
                return SceneSingleton<RewiredManager>.Instance.GetActionUp(m_iPlayerId, "sprint");
            }
        }

        public bool getStealInput()
        {
            return getActionDown("action3");
        }

        public bool getJumpInput()
        {
            return getActionDown("action4");
        }

        public bool isShotStored()
        {
            return m_bShotStored;
        }

        public void resetShotStored()
        {
            m_bShotStored = false;
        }

        public void setShotStored()
        {
            m_bShotStored = true;
        }

        public bool isPassStored()
        {
            return m_bPassStored;
        }

        public void resetPassStored()
        {
            m_bPassStored = false;
        }

        public void setPassStored()
        {
            m_bPassStored = true;
        }

        public void playPassEvents()
        {
            FENVERIXUtils.playEvents(m_oPassEvents);
        }

        public float getShootChargeTime(Vector2 _v2Position, AIDifficulty _oAIDifficulty, HitsManager.ChargingBarPercentages _oChargingBarPercentages)
        {
            return m_oPlayerShoot.getAIChargeTime(_v2Position, _oAIDifficulty, _oChargingBarPercentages);
        }

        public PlayerShoot.ShotAnim getShotAnim(Vector2 _v2Position, float _fWantedMaxShotTime)
        {
            return m_oPlayerShoot.getShotAnim(_v2Position, _fWantedMaxShotTime);
        }

        public float getShootToHoopFlyTime(Vector2 _v2PlayerPosition, float _fShootChargeTime, PlayerShoot.ShotAnim _oShotAnim)
        {
            return m_oPlayerShoot.getShootToHoopFlyTime(_v2PlayerPosition, _fShootChargeTime, _oShotAnim);
        }

        public Vector3 getBallPositionAtMeanShotAscensionTime()
        {
            return m_oPlayerShoot.getBallPositionAtMeanShotAscensionTime();
        }

        #region Sprint
        /// <summary>
        /// Unless stamina is disabled globally, sprinting also needs stamina above zero, so an
        /// empty bar cancels the sprint even while the button is held.
        /// </summary>
        public bool isSprinting()
        {
            bool bSprint = isPressingSprint();

            if (!StateMachineSingleton<GameplayManager>.Instance.m_bDisableStamina)
            {
                bSprint &= m_fStamina > 0;
            }

            return bSprint;
        }

        public bool isSprintingAndMoving()
        {
            return isSprinting() && !UnityUtils.isZero(getInputVector());
        }

        /// <summary>
        /// Stamina drains only while sprinting and moving in a move state, and refills whenever
        /// sprint is not pressed or the player is not moving. Holding sprint on an empty bar while
        /// moving does neither, so stamina stays at 0 until release. Sprint time goes into human
        /// match stats only. Once full, the bar fades out.
        /// </summary>
        public void updateSprint()
        {
            if (StateMachineSingleton<GameplayManager>.Instance.m_bDisableStamina)
            {
                return;
            }
            bool bMoving = !UnityUtils.isZero(getInputVector()) && (isInMoveBall() || isInMove());
            if (isSprinting() && bMoving)
            {
                m_oEntityUI.m_oStaminaBarUI.showStamina();
                m_fStamina -= (1 / f_MaxSprintTime) * Time.deltaTime;
                m_fStamina = Mathf.Clamp01(m_fStamina);
                m_oEntityUI.m_oStaminaBarUI.setValue(1.0f - m_fStamina);

                // record stats
                getMatchStats()?.addValue(eAwardStat.SPRINT, Time.deltaTime);
            }
            if (!isPressingSprint() || !bMoving)
            {
                m_fStamina += (1 / f_RecoverFullStaminaTime) * Time.deltaTime;
                m_fStamina = Mathf.Clamp01(m_fStamina);
                m_oEntityUI.m_oStaminaBarUI.setValue(1.0f - m_fStamina);
                if (m_fStamina >= 1)
                {
                    m_oEntityUI.m_oStaminaBarUI.fadeOut();
                }
            }
        }

        /// <summary>
        /// Last requested trail state, so showTrail only acts on changes.
        /// </summary>
        bool m_bLastTrail = false;

        public void showTrailMenu(bool _bValue)
        {
            m_oPlayerVisual.showMenuTrails(_bValue);
        }

        /// <summary>
        /// On a change to on, the sprint effect is shown only while the ball is in play. When this
        /// player holds the ball, the ball trail is turned on using the avatar's sprintFX value as
        /// an int, and turned off again on the change to off.
        /// </summary>
        public void showTrail(bool _bValue)
        {
            if (_bValue != m_bLastTrail)
            {
                m_bLastTrail = _bValue;
                if (_bValue)
                {
                    m_oSprintVFX.gameObject.SetActive(StateMachineSingleton<GameplayManager>.Instance.BallInPlay);
                    setActiveTrails(true);
                    if (GameUtils.ms_oBall.PlayerOwner == this)
                    {
                        GameUtils.ms_oBall.showTrail((int)m_oAvatar.GetFloat("sprintFX"));
                    }
                }
                else
                {
                    m_oSprintVFX.gameObject.SetActive(false);
                    setActiveTrails(false);
                    if (GameUtils.ms_oBall.PlayerOwner == this)
                    {
                        GameUtils.ms_oBall.hideTrail();
                    }
                }
            }
        }

        /// <summary>
        /// Without force, turning off keeps the trail object active and only stops particle
        /// emission and trail renderers, so existing trails fade out. resetPlayer passes force to
        /// hide the object at once.
        /// </summary>
        void setActiveTrails(bool _bValue, bool _bForce = false)
        {
            if (_bValue)
            {
                m_oSprintTrailVFX.SetActive(true);
            }
            else if (_bForce)
            {
                m_oSprintTrailVFX.SetActive(false);
            }
            ParticleSystem[] aoPSs = m_oSprintTrailVFX.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem oPS in aoPSs)
            {
                if (_bValue)
                {
                    oPS?.Play();
                }
                else
                {
                    oPS?.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }

            TrailRenderer[] aoTR = m_oSprintTrailVFX.GetComponentsInChildren<TrailRenderer>();
            foreach (TrailRenderer oTr in aoTR)
            {
                oTr.emitting = _bValue;
            }
        }
        #endregion Sprint

        /// <summary>
        /// Reports the remaining time and final position of the first active and enabled automated
        /// component under the current action. _vAfterDirection is always the current facing
        /// direction. With no such component the method returns false with zeros.
        /// </summary>
        bool getDelayedStuff(out float _fDelayedTime, out Vector2 _vDelayedPosition, out Vector2 _vAfterDirection)
        {
            _vAfterDirection = m_vFacingDirection;
            IPlayerAutomated[] a = getActiveAction()
                    .GetComponentsInChildren<IPlayerAutomated>(false);
            foreach (IPlayerAutomated oPlayerAutomated in a)
            {
                if (((MonoBehaviour)oPlayerAutomated).isActiveAndEnabled)
                {
                    _fDelayedTime = oPlayerAutomated.getTimeLeft();
                    _vDelayedPosition = oPlayerAutomated.getFinalPosition();
                    return true;
                }
            }
            _fDelayedTime = 0f;
            _vDelayedPosition = Vector2.zero;
            return false;
        }

        /// <summary>
        /// Replaces any pending delayed transition with this one.
        /// </summary>
        public void changeStateDelayed(float _fTime, State _oTarget)
        {
            m_oChangeDelayed.setup(_fTime, _oTarget);
        }
        /// <summary>
        /// Both the delayed transition and the state machine's interruption queue are emptied, so
        /// no queued change fires after a reset.
        /// </summary>
        public void clearPendingTransitions()
        {
            m_oChangeDelayed.clear();
            m_oStateMachine.m_aoInterruptionQueue.Clear();
        }

        public State getActiveAction()
        {
            return m_oActions.getActiveChildState();
        }

        public void cancelCharge()
        {
            if (m_oChargeBarUI != null)
            {
                m_oChargeBarUI?.cancel();
            }
        }

        /// <summary>
        /// The state queries below check isActiveAndEnabled on the matching state component.
        /// </summary>
        public bool isInIdle()
        {
            return m_oPlayerIdle.isActiveAndEnabled;
        }

        public bool isInMove()
        {
            return m_oPlayerMove.m_oState.isActiveAndEnabled;
        }

        public bool isInMoveBall()
        {
            // The human and the AI ball-carrying states both count as moving with the ball.
            return m_oPlayerMoveBall.m_oState.isActiveAndEnabled || m_oPlayerMoveBallAI.m_oState.isActiveAndEnabled;
        }

        public bool isInJumpBall()
        {
            return m_oPlayerJumpBall.m_oState.isActiveAndEnabled;
        }

        public bool isInSteal()
        {
            return m_oPlayerSteal.m_oState.isActiveAndEnabled;
        }

        public bool isInIntercept()
        {
            return m_oPlayerIntercept.m_oState.isActiveAndEnabled;
        }

        public bool isInFollowFormation()
        {
            return m_oPlayerFollowFormation.m_oState.isActiveAndEnabled;
        }

        public bool isInThrowInReceiving()
        {
            return m_oPlayerThrowInReceiving.m_oState.isActiveAndEnabled;
        }

        public bool isInCover()
        {
            return m_oAICover.m_oState.isActiveAndEnabled;
        }

        public bool isInRushToSteal()
        {
            return m_oAICover.IsInRushToSteal;
        }

        public bool isInLosingMarker()
        {
            return m_oPlayerLosingMarker.m_oState.isActiveAndEnabled;
        }

        public bool isInLoseMarkerWithoutBall()
        {
            return m_oPlayerLoseMarkerWithoutBallBehaviour.m_oState.isActiveAndEnabled;
        }

        public bool isInPass()
        {
            return m_oPlayerPass.m_oState.isActiveAndEnabled;
        }

        public bool isInShoot()
        {
            return m_oPlayerShoot.m_oState.isActiveAndEnabled;
        }

        public bool isInShootLanded()
        {
            return isInShoot() && m_oPlayerShoot.IsLanded;
        }

        public bool isInShootNotLanded()
        {
            return isInShoot() && !m_oPlayerShoot.IsLanded;
        }

        public bool isInDunk()
        {
            return m_oPlayerDunk.isActiveAndEnabled;
        }

        public bool isInAlleyOop()
        {
            // The current dunk is read only after the dunk state is known to be active.
            return m_oPlayerDunk.isActiveAndEnabled && m_oCurrentDunk.IsAlleyOop;
        }

        public bool isInDunk(bool _bIsBallStolen)
        {
            return m_oPlayerDunk.isActiveAndEnabled && m_oCurrentDunk.isBallStolen() == _bIsBallStolen;
        }

        public bool isInDunk(bool _bIsBallStolen, bool _bCanReceiveAlleiOop)
        {
            return isInDunk(_bIsBallStolen) && m_oCurrentDunk.canReceiveAllieOop() == _bCanReceiveAlleiOop;
        }

        public bool isCharging()
        {
            return isInShoot() && m_oPlayerShoot.IsCharging;
        }

        public bool isGoingTo()
        {
            return m_oPlayerGoTo.m_oState.isActiveAndEnabled;
        }

        public bool isInJumpBlockShot()
        {
            return m_oPlayerJumpBlockShot.m_oState.isActiveAndEnabled;
        }

        public bool isInJumpBlockDunk()
        {
            return m_oPlayerJumpBlockDunk.m_oState.isActiveAndEnabled;
        }

        public bool isInRebound()
        {
            return m_oPlayerRebound.m_oState.isActiveAndEnabled;
        }

        public bool isGoingToBall()
        {
            return m_oPlayerGoToBall.m_oState.isActiveAndEnabled;
        }

        public bool isGoingToJumpBlockShot()
        {
            return m_oPlayerGoToJumpBlockShot.m_oState.isActiveAndEnabled;
        }

        public bool isStunned()
        {
            return m_oPlayerStunned.m_oState.isActiveAndEnabled;
        }

        public bool isInAnyKindOfReceiving()
        {
            // Counts the receive variant picked by the PlayerReceiving property and the throw-in
            // receive as well.
            return PlayerReceiving.m_oState.isActiveAndEnabled || m_oPlayerThrowInReceiving.m_oState.isActiveAndEnabled;
        }

        /// <summary>
        /// The force flag is passed straight to the state's changeToMe.
        /// </summary>
        void changePlayerState(State _oState, bool _bforce = false)
        {
            _oState.changeToMe(_bforce);
        }

        public void toIdle(bool _bForce = false)
        {
            changePlayerState(m_oPlayerIdle, _bForce);
        }

        public void toThrowIn()
        {
            changePlayerState(m_oPlayerThrowIn);
        }

        public void toMove(bool _bForce = false)
        {
            // A forbidden MOVE sends the player to idle instead.
            if (isMechanicAllowed(eMechanics.MOVE))
            {
                changeState(m_oPlayerMove.m_oState, null, _bForce);
            }
            else
            {
                changeState(m_oPlayerIdle, null, _bForce);
            }
        }

        public void toJumpBall()
        {
            changePlayerState(m_oPlayerJumpBall.m_oState);
        }

        public void setShootManually(IShootBehaviour oShoot)
        {
            m_oPlayerShoot.m_oForcedShoot = oShoot;
        }

        public void setShootProbabilityManually(float fProbability)
        {
            m_oPlayerShoot.ExecuteShot.ForceProbability = true;
            m_oPlayerShoot.ExecuteShot.ForcedProbability = fProbability;
        }

        /// <summary>
        /// Each overload enters the shoot state first and then sets the charge target and, where
        /// given, the shot animation on the now-active shoot behaviour.
        /// </summary>
        public void toShoot(float _fAICharge)
        {
            toShoot();
            m_oPlayerShoot.setAIChargeTarget(_fAICharge);
        }

        public void toShoot(AIDifficulty _oAIDifficulty)
        {
            toShoot();
            m_oPlayerShoot.setAIChargeTarget(_oAIDifficulty);
        }

        public void toShoot(float _fChargeTime, PlayerShoot.ShotAnim _oShotAnim)
        {
            toShoot();
            m_oPlayerShoot.setAIChargeTargetTime(_fChargeTime);
            m_oPlayerShoot.setShotAnim(_oShotAnim);
        }

        public void toShoot()
        {
            changePlayerState(m_oPlayerShoot.m_oState);
        }

        public void toShootPass()
        {
            m_oPlayerShoot.pass();
        }

        public void toPass()
        {
            // Nothing happens when no pass target is available.
            if (m_oPlayerPass.IsTargetAvailable)
            {
                changePlayerState(m_oPlayerPass.m_oState);
            }
        }

        public void toDunk()
        {
            // With no dunk set, ChooseDunk is asked to pick one before the chosen dunk's own state
            // is entered.
            if (m_oCurrentDunk == null)
            {
                ChooseDunk();
            }
            m_oCurrentDunk.m_oState.changeToMe();
        }

        public void toGameStopped(bool _bForce = false)
        {
            changePlayerState(m_oGameStopped, _bForce);
        }

        public void toFollowFormation()
        {
            // These formation and throw-in transitions are ignored while receiving, so an incoming
            // ball is not dropped.
            if (!isReceiving())
            {
                changePlayerState(m_oPlayerFollowFormation.m_oState);
            }
        }

        public void toThrowInReceiving()
        {
            if (!isReceiving())
            {
                changePlayerState(m_oPlayerThrowInReceiving.m_oState);
            }
        }

        public void toThrowInDefending()
        {
            if (!isReceiving())
            {
                changePlayerState(m_oPlayerThrowInDefending.m_oState);
            }
        }

        public void toThrowInPassing()
        {
            changePlayerState(m_oPlayerThrowInPassing.m_oState);
        }

        public void toLoseMarkerWithoutBall()
        {
            changePlayerState(m_oPlayerLoseMarkerWithoutBallBehaviour.m_oState);
        }

        /// <summary>
        /// A team player id is looked up before the transition. CPU-only teams with AI allowed
        /// switch to the AI ball-carrying state, and everyone else to the human one.
        /// </summary>
        public void toMoveBall(bool _bForce = false)
        {
            m_oMyTeam.findPlayerIdForPlayerEntity(this);
            if (m_oMyTeam.isCpuOnlyTeam() && isMechanicAllowed(eMechanics.AI))
            {
                toMoveBallAI(_bForce);
            }
            else
            {
                changePlayerState(m_oPlayerMoveBall.m_oState, _bForce);
            }
        }

        public void toLosingMarker(bool _bOffensive)
        {
            m_oPlayerLosingMarker.m_bOffensive = _bOffensive;
            // The offensive flag is set before the switch, since the state reads it once it is
            // entered.
            changeState(m_oPlayerLosingMarker.m_oState);
        }

        /// <summary>
        /// The steal, intercept, rebound and jump transitions are skipped when the gameplay manager
        /// disables that mechanic.
        /// </summary>
        public void toSteal()
        {
            if (!StateMachineSingleton<GameplayManager>.Instance.m_bDisableSteal)
            {
                changePlayerState(m_oPlayerSteal.m_oState);
            }
        }

        public void toRushToSteal()
        {
            m_oAICover.rushToSteal();
        }

        public void toGoToBall()
        {
            changePlayerState(m_oPlayerGoToBall.m_oState);
        }

        public void toGoToJumpBlockShot(bool _bForce = false)
        {
            changePlayerState(m_oPlayerGoToJumpBlockShot.m_oState, _bForce);
        }

        /// <summary>
        /// Attacking teams never intercept. Defenders react to a ball in pass flight or,
        /// preventively, to a ball held by an opponent.
        /// </summary>
        public bool checkIntercept()
        {
            if (m_oMyTeam.isAttacking())
            {
                return false; // do not intercept in attacking situations
            }
            return checkInterceptPass() || checkInterceptPreventive();
        }

        bool checkInterceptPass()
        {
            if (StateMachineSingleton<GameplayManager>.Instance.m_bDisableIntercept)
            {
                return false;
            }
            return GameUtils.ms_oBall.BallState == eBallState.Pass;
        }

        bool checkInterceptPreventive()
        {
            if (StateMachineSingleton<GameplayManager>.Instance.m_bDisableIntercept)
            {
                return false;
            }
            // isInHands is checked first, because PlayerOwner is only read when the ball is held.
            return GameUtils.ms_oBall.isInHands() && GameUtils.ms_oBall.PlayerOwner.m_oMyTeam != m_oMyTeam;
        }

        public void toIntercept()
        {
            if (!StateMachineSingleton<GameplayManager>.Instance.m_bDisableIntercept)
            {
                changePlayerState(m_oPlayerIntercept.m_oState, false);
            }
        }

        public void toRebound()
        {
            if (!StateMachineSingleton<GameplayManager>.Instance.m_bDisableRebound)
            {
                changePlayerState(m_oPlayerRebound.m_oState, false);
            }
        }

        public void toJumpBlockShot()
        {
            if (!StateMachineSingleton<GameplayManager>.Instance.m_bDisableJump)
            {
                changePlayerState(m_oPlayerJumpBlockShot.m_oState, false);
            }
        }

        public void toJumpBlockDunk()
        {
            if (!StateMachineSingleton<GameplayManager>.Instance.m_bDisableJump)
            {
                changePlayerState(m_oPlayerJumpBlockDunk.m_oState, false);
            }
        }

        /// <summary>
        /// Disabled covers make this a no-op. A positive delay schedules the cover through
        /// m_oChangeDelayed, replacing any pending change, instead of switching at once.
        /// </summary>
        public void toCover(float _fDelay = 0f, bool _bForce = false)
        {
            if (StateMachineSingleton<GameplayManager>.Instance.m_bDisableAICovers)
            {
                return;
            }
            if (_fDelay > 0)
            {
                m_oChangeDelayed.setup(_fDelay, m_oAICover.m_oState);
            }
            else
            {
                changePlayerState(m_oAICover.m_oState, _bForce);
            }
        }

        /// <summary>
        /// Moving is handled by the go-to behaviour. This overload also sets the forward to face on
        /// arrival.
        /// </summary>
        public void goToAndWait(Vector3 _v3Position, Vector3 _vFinalForward, bool _bAllowTouchBall = false, float _fMaxSpeed = -1, bool _bOrientWithVelocity = true)
        {
            m_oPlayerGoTo.goToAndWait(_v3Position, _bAllowTouchBall, _fMaxSpeed, _bOrientWithVelocity);
            m_oPlayerGoTo.setFinalForward(_vFinalForward);
        }

        public void goToAndWait(Vector3 _v3Position, bool _bAllowTouchBall = false, float _fMaxSpeed = -1, bool _bOrientWithVelocity = true, bool _bIgnoreObstacles = false)
        {
            m_oPlayerGoTo.goToAndWait(_v3Position, _bAllowTouchBall, _fMaxSpeed, _bOrientWithVelocity, _bIgnoreObstacles);
        }

        public void goTo(Vector3 _v3Position, bool _bAllowTouchBall = false, float _fMaxSpeed = -1, bool _bOrientWithVelocity = true, bool _bIgnoreObstacles = false, System.Action _oOnArrivalCallback = null)
        {
            m_oPlayerGoTo.goTo(_v3Position, _bAllowTouchBall, _fMaxSpeed, _bOrientWithVelocity, _bIgnoreObstacles, _oOnArrivalCallback);
        }

        public void runTo(Vector3 _v3Position, bool _bAllowTouchBall = false, float _fMaxSpeed = -1, bool _bOrientWithVelocity = true, bool _bIgnoreObstacles = false, System.Action _oOnArrivalCallback = null)
        {
            m_oPlayerGoTo.runTo(_v3Position, _bAllowTouchBall, _fMaxSpeed, _bOrientWithVelocity, _bIgnoreObstacles, _oOnArrivalCallback);
        }

        void toMoveBallAI(bool _bForce = false)
        {
            changePlayerState(m_oPlayerMoveBallAI.m_oState, _bForce);
        }

        public void onStartShoot()
        {
            // The three-point test uses the player's XZ position with its radius, for the side
            // opposite the team's own side flag. The team's three-point shot probability is reset
            // for the next decision.
            LastShootIs3Point = SceneSingleton<CourtManager>.Instance.is3Points(Utils.toVector3xz(m_vPosXZ), m_oStats.m_fPlayerRadius, !m_oMyTeam.m_bLeftOrRightSide);
            m_oMyTeam.AIDifficultyState.resetProbability(AIDifficultyTeamState.eProbabilityIdentifier.SHOOT_3POINT);
        }


        public void onHitBall(eHitBall _eHitType)
        {
            if (_eHitType == eHitBall.Rebound || _eHitType == eHitBall.Shot)
            {
                LastShootIs3Point = SceneSingleton<CourtManager>.Instance.is3Points(Utils.toVector3xz(m_vPosXZ), m_oStats.m_fPlayerRadius, !m_oMyTeam.m_bLeftOrRightSide);
            }
        }

        public void setDunk(PlayerDunk _oDunk)
        {
            m_oCurrentDunk = _oDunk;
        }
        /**
         * Returns angle that surpasses max pass angle
         */
        public float updatePassAngle(Vector2 _v2PassDirection, float _fMaxPassAngle = 90)
        {
            float fAngle = Utils.signedAngle(UnityUtils.toVector2xz(getForward()), _v2PassDirection);
            float fAngleToAdvance = 0;
            if (UnityEngine.Mathf.Abs(fAngle) > _fMaxPassAngle)
            {
                fAngleToAdvance = fAngle - _fMaxPassAngle * UnityEngine.Mathf.Sign(fAngle);
                fAngle = _fMaxPassAngle * UnityEngine.Mathf.Sign(fAngle);
            }

            m_oUpdateAnimationVariables.setAngle(fAngle);
            return fAngleToAdvance;
        }

        public bool isReceiving()
        {
            return PlayerReceiving.isEnabledAndRunning();
        }

        /// <summary>
        /// If the pass animation is playing on its layer when the ball arrives, the cancel
        /// animation is played on that layer to cut it short.
        /// </summary>
        private void prepareToTakeBall()
        {
            if (m_bIsValidPassAnimationLayerIndex)
            {
                AnimatorStateInfo oStateInfo = m_oAnimator.GetCurrentAnimatorStateInfo(m_iPassAnimationLayerIndex);
                if (oStateInfo.shortNameHash == m_iPassAnimationHash)
                {
                    m_oAnimator.Play(m_iCancelPassAnimationName, m_iPassAnimationLayerIndex);
                }
            }
        }

        /// <summary>
        /// Ignored while the ball is already held or this player's move-ball state is enabled.
        /// After switching to the matching receive state, human teams assign a player id, and any
        /// teammate still receiving goes back to move, so only one player receives.
        /// </summary>
        public void receive(PlayerEntity _oHitPlayer)
        {
            if (GameUtils.ms_oBall.isInHands() || m_oPlayerMoveBall.m_oState.enabled)
            {
                return;
            }

            changePlayerState(PlayerReceiving.m_oState);

            if (!m_oMyTeam.isCpuOnlyTeam())
            {
                m_oMyTeam.findPlayerIdForPlayerEntity(this);
            }

            foreach (PlayerEntity oPlayer in m_oMyTeam.m_aoPlayers)
            {
                if (oPlayer != this && oPlayer.isReceiving())
                {
                    oPlayer.toMove();
                }
            }
        }

        public bool isReceivingDelayed()
        {
            // True while a delayed change to the current receive variant is pending but has not
            // fired.
            return m_oChangeDelayed.m_bChange && m_oChangeDelayed.m_oTarget == PlayerReceiving.m_oState;
        }

        public void setBasePlayerIntensity(float _fValue)
        {
            m_fBaseIntensityMultiplier = _fValue;
        }

        /// <summary>
        /// Moves the multiplier toward 1 from either side without overshooting. For example, 1.3 at
        /// 0.1 per second takes 3 seconds.
        /// </summary>
        void updateBasePlayerIntensity()
        {
            if (m_fBaseIntensityMultiplier < 1f)
            {
                m_fBaseIntensityMultiplier += m_fBaseIntensityRestoreSpeed * Time.deltaTime;
                if (m_fBaseIntensityMultiplier > 1f)
                {
                    m_fBaseIntensityMultiplier = 1f;
                }
            }
            else if (m_fBaseIntensityMultiplier > 1f)
            {
                m_fBaseIntensityMultiplier -= m_fBaseIntensityRestoreSpeed * Time.deltaTime;
                if (m_fBaseIntensityMultiplier < 1f)
                {
                    m_fBaseIntensityMultiplier = 1f;
                }
            }
        }

        public void setJumpWon(bool _bValue = true)
        {
            m_oPlayerJumpBall.setJumpWon(_bValue);
        }

        public bool isInOpponentField()
        {
            float fHalfCourtWidth = 0f;
            // The court midline is taken as x = 0. Mathf.Sign returns 1 for 0, so a player exactly
            // on the midline counts as being on the positive side.
            float fSide = Mathf.Sign(transform.position.x - fHalfCourtWidth);
            float fAttackDirection = Mathf.Sign(m_oMyTeam.getAttackDirection().x);
            return fSide == fAttackDirection;
        }

        public bool hasTheBall()
        {
            return (GameUtils.ms_oBall.PlayerOwner == this);
        }

        /// <summary>
        /// The player nearer the ball sorts first; equal distances compare as equal.
        /// </summary>
        public int CompareTo(PlayerEntity other)
        {
            // Squared distances give the same order as real distances without a square root. The
            // order depends on the current ball position, so a sorted list is only valid for that
            // moment.
            Vector2 v2Ball = GameUtils.posXZ(GameUtils.ms_oBall);
            float fWeight0 = (v2Ball - GameUtils.posXZ(this)).sqrMagnitude;
            float fWeight1 = (v2Ball - GameUtils.posXZ(other)).sqrMagnitude;

            return fWeight0.CompareTo(fWeight1);
        }

        public bool justDribbled()
        {
            // A dribble counts as recent for 5 seconds after m_fLastDribbledTime.
            return Time.time - m_fLastDribbledTime <= 5f;
        }

        public void justStolen()
        {
            m_oShootAfterStealTimer.start(m_oStats.m_fStealAndHitCooldown);
        }

        public bool canShootAfterSteal()
        {
            // Shooting is allowed when the timer was never started or has finished, so the
            // cooldown applies only after justStolen.
            return !m_oShootAfterStealTimer.isActive() || m_oShootAfterStealTimer.isFinished();
        }

        /// <summary>
        /// Records the shot spot, a party-mode bonus for that spot (0 outside party mode) and the
        /// possession time left, for later scoring.
        /// </summary>
        public void markShotPosition()
        {
            m_vShotPosition = transform.position;
            if (SceneSingleton<GameCommon>.Instance.isPartyMode())
            {
                m_iBonus = SceneSingleton<PartyManager>.Instance.getBonus(m_vShotPosition);
            }
            else
            {
                m_iBonus = 0;
            }
            m_fShotClockLeft = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.getPossessionTimeLeft();
        }

        public void markPassTarget()
        {
            m_oEntityUI.showPassMarker(true);
        }

        /// <summary>
        /// Any pass animation is cancelled first. Then facing follows movement again, the animator
        /// switches to the with-ball set, and the team is told.
        /// </summary>
        public void onTakeBall()
        {
            prepareToTakeBall();

            setFacingMovement(true);

            m_oUpdateAnimationVariables.setPlayerWithBall(true);

            m_oMyTeam.onTakeBall();
        }

        public void onReleaseBall()
        {
            m_oMyTeam.onReleaseBall();

            m_oUpdateAnimationVariables.setPlayerWithBall(false);
        }

        public void avoidGettingBall()
        {
            avoidGettingBallTime(m_oStats.m_fAvoidTouchBallTime);
        }

        /// <summary>
        /// Only extends the block. With the block ending at 12 and Time.time at 10, a 1 s request
        /// leaves it at 12.
        /// </summary>
        public void avoidGettingBallTime(float _fTime)
        {
            m_fAvoidGettingBallUntilTime = Mathf.Max(Time.time + _fTime, m_fAvoidGettingBallUntilTime);
        }

        public bool canTouchBall()
        {
            return StateMachineSingleton<GameplayManager>.Instance.BallInPlay && Time.time >= m_fAvoidGettingBallUntilTime && m_bAllowBallGrab;
        }

        /// <summary>
        /// Negative once the block has expired.
        /// </summary>
        public float getAvoidTime()
        {
            return m_fAvoidGettingBallUntilTime - Time.time;
        }

        /// <summary>
        /// Pickup needs the ball in play, not externally updated, and either idle or rebounding.
        /// The player must also be allowed to touch it and actually be touching it.
        /// </summary>
        public bool checkTransitionsToMoveBall()
        {
            // NOTE: ball own entity may be disabled, beware of trying to update it if so
            // already canTouchBall checks for gameplay manager ball in play
            if (StateMachineSingleton<GameplayManager>.Instance.BallInPlay)
            {
                BallEntity oBall = GameUtils.ms_oBall;
                if (!oBall.m_bExternalUpdate)
                {
                    if (oBall.BallState == eBallState.Idle || oBall.BallState == eBallState.Rebound)
                    {
                        return canTouchBall() && GameUtils.touchesBall(this);
                    }
                }
            }

            return false;
        }

        /**
         * Player was pushed (or received a body check from another player)
         */
        public void bodyHit()
        {
            m_bBodyHit = true;
            m_iBodyHitFrame = Time.frameCount;
        }

        /// <summary>
        /// True for the hit frame and the two after it. A hit at frame 100 reads true on frames
        /// 100, 101 and 102.
        /// </summary>
        public bool isBodyHit()
        {
            return m_bBodyHit && (Time.frameCount - m_iBodyHitFrame) < 3; // three frames of delay
        }

        public void resetBodyHit()
        {
            m_bBodyHit = false;
        }


        public void enableCollider()
        {
            m_oPlayerCollider.SetActive(true);
        }

        /// <summary>
        /// Zeroing the timer makes this disable last until enableCollider is called. The timed
        /// overload sets the timer after this call.
        /// </summary>
        public void disableCollider()
        {
            m_oPlayerCollider.SetActive(false);
            m_fColliderDisabledTime = 0;
        }

        public void disableCollider(float _fTime)
        {
            disableCollider();
            m_fColliderDisabledTime = _fTime;
        }

        /// <summary>
        /// Counts down the timed disable and re-enables the collider once it runs out.
        /// </summary>
        void updateCollider()
        {
            if (m_fColliderDisabledTime > 0)
            {
                m_fColliderDisabledTime -= Time.deltaTime;
                if (m_fColliderDisabledTime <= 0)
                {
                    enableCollider();
                }
            }
        }

        /// <summary>
        /// True only when none of the given bits is forbidden. With MOVE and SPRINT forbidden,
        /// asking for MOVE gives false, and so does asking for MOVE together with any allowed bit.
        /// </summary>
        public bool isMechanicAllowed(eMechanics _eMechanic)
        {
            return (m_eForbiddenMechanics & _eMechanic) == eMechanics.NONE;
        }

        public void forbidMechanics(eMechanics _eMechanics)
        {
            m_eForbiddenMechanics |= _eMechanics;
        }

        public void setForbiddenMechanics(eMechanics _eMechanics)
        {
            m_eForbiddenMechanics = _eMechanics;
        }

        public void allowMechanics()
        {
            m_eForbiddenMechanics = eMechanics.NONE;
        }

        /// <summary>
        /// Clears only the given bits and leaves other forbidden mechanics in place.
        /// </summary>
        public void allowMechanics(eMechanics _eMechanics)
        {
            m_eForbiddenMechanics &= ~_eMechanics;
        }

        public PlayerMatchStats getMatchStats()
        {
            // CPU players have no match stats and get null, which is why updateSprint uses the
            // null-conditional call.
            return isHuman() ? m_oMyTeam.getMatchStats(m_iPlayerId) : null;
        }

        private void updateDebug()
        {
        }

        /// <summary>
        /// Team debug drawing for this player's slot, shown only in the editor while selected.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            if (m_oMyTeam != null)
            {
                m_oMyTeam.DebugDraw(m_iIndexInTeam);
            }
        }

        public void Log(string log, bool _bForce = false)
        {
            // Logs when per-entity state debugging is on or when forced, prefixed with the game
            // time to 3 decimals and the object name.
            if (m_bDebugState | _bForce)
            {
                DebugManager.log("(" + UnityUtils.print(GameplayManager.GameTime, 3) + ")(" + name + ") " + log);
            }
        }

        public void popDebugText(string _text, string _sCategory = "default")
        {
        }

        public bool isForcingSuccessDebug()
        {
            return false;
        }

        public bool isForcingFailDebug()
        {
            return false;
        }

        /// <summary>
        /// Clears facing, look-at, difficulty state, any charge, pending transitions and the sprint
        /// trails. The trails are forced off so nothing lingers between plays.
        /// </summary>
        public void resetPlayer()
        {
            m_oVisual.localRotation = Quaternion.identity;
            m_vWantedForward = Vector3.zero;

            m_oLookAt.SetActive(false);

            m_oAIDifficultyState.reset();
            cancelCharge();
            clearPendingTransitions();
            setActiveTrails(false, true);
        }

        public void blink(bool _bValue)
        {
            // Plays the face animator's blink state, or returns it to idle.
            m_oFaceAnimator.Play(_bValue ? "blink" : "idle");
        }
    }
}
