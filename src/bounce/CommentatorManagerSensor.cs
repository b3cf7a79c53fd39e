/*
 * Declares the event payloads that gameplay code raises for the commentator and for a few other
 * listeners. Most classes implement ICommentatorEvent. CommentatorManager.EvaluateByType takes
 * such an event, and NarrationDicctionary finds a behaviour by the event's exact runtime type.
 * Each class here is therefore the key that selects one narration behaviour, and a subclass would
 * not match its parent's entry. The classes only hold data: constructors set the values, and the
 * behaviour registered for the type reads them. FadeEvent, CameraBehaviourChangeEvent,
 * PlayerShootEvent, SignalBusStringEvent and OnGamePause do not implement the interface, so they
 * cannot be passed to EvaluateByType.
 */
using System.Linq;

namespace bounce
{
    #region Narrator Events

    /// <summary>
    /// Carries only whether a fade starts. It is not an ICommentatorEvent, so it cannot reach the
    /// narration lookup.
    /// </summary>
    public class FadeEvent
    {
        private readonly bool m_bStartFade;
        public FadeEvent(bool bStartFade) { m_bStartFade = bStartFade; }
        public bool StartFade => m_bStartFade;
    }

    /// <summary>
    /// Raised with the ball timer and the receiving team. The player defaults to null when omitted,
    /// so code reading PlayerRecived must allow for that.
    /// </summary>
    public class BallRecivedEvent : ICommentatorEvent
    {
        private readonly PlayerEntity m_oPlayer;
        public BallRecivedEvent(float fBallTimer, int iTeamIndex, bool bIsPriorityEvent = false, PlayerEntity oPlayerEntity = null) 
        {
            m_fBallTimer = fBallTimer;
            TeamIndex = iTeamIndex;
            IsPriorityEvent = bIsPriorityEvent;
            m_oPlayer = oPlayerEntity;
        }
        public PlayerEntity PlayerRecived => m_oPlayer;

        /// <summary>
        /// A public mutable field, unlike most values in these events, so anyone holding the event
        /// can change the timer after construction.
        /// </summary>
        public float m_fBallTimer;
        public int TeamIndex { get; set; }

        /// <summary>
        /// The priority path in CommentatorManager looks up the behaviour by event type in
        /// NarrationDicctionary and does not read this flag.
        /// </summary>
        public bool IsPriorityEvent { get; set; }
    }

    /// <summary>
    /// A snapshot of a made shot. Besides copying its arguments, it derives the alley-oop and
    /// defenders flags from live game state in the constructor. It must therefore be built at the
    /// moment of the score, because the players' state may change later.
    /// </summary>
    public class ShootScoredEvent : ICommentatorEvent
    {
        private readonly int m_iExtraPoints;
        private readonly bool m_bIsDunk;
        private readonly bool _scoredOnBuzzerBeater;
        private readonly bool _isEnemyOnGoldenStreak;
        private readonly bool m_bIsAlleyOop;
        private readonly float _shootDistance;
        private readonly int _scorePoints;
        private readonly int _teamPoints;
        private readonly PlayerEntity _scoringPlayer;
        private readonly int _boostShootPoints;
        private readonly int _timeLeftOnHurryUp;
        private readonly bool m_bAnyDefenders;
        /// <summary>
        /// The parameterless constructor leaves every field at its default: zero points, false
        /// flags and a null player. The other constructor's optional ints use -1 instead.
        /// </summary>
        public ShootScoredEvent() { }

        /// <summary>
        /// Optional ints default to -1 when the caller omits them, so an omitted value reads as -1
        /// and stays distinct from a real 0.
        /// </summary>
        public ShootScoredEvent(float shoootDistance, int scorePoints, int teamPoints, bool mBIsDunk, bool scoredOnBuzzerBeater, bool isPriorityEvent = false, PlayerEntity scoringPlayer = null, int mIExtraPoints = -1, int goldenStreak = -1,bool isEnemyOnGoldenStreak = false, int boostShootPoints = -1, int timeLeftOnHurryUp = -1, bool isAlleyOop = false)
        {
            _shootDistance = shoootDistance;
            _scorePoints = scorePoints;
            _teamPoints = teamPoints;
            m_bIsDunk = mBIsDunk;
            _scoredOnBuzzerBeater = scoredOnBuzzerBeater;
            IsPriorityEvent = isPriorityEvent;
            _scoringPlayer = scoringPlayer;
            m_iExtraPoints = mIExtraPoints;
            GoldenStreak = goldenStreak;
            _isEnemyOnGoldenStreak = isEnemyOnGoldenStreak;
            _boostShootPoints = boostShootPoints;
            _timeLeftOnHurryUp = timeLeftOnHurryUp;
            // IsAlleyOop is read from the scoring player's current dunk. It stays false when no
            // scoring player is given or the player has no current dunk.
            if (scoringPlayer)
            {
                m_bIsAlleyOop = scoringPlayer.m_oCurrentDunk && scoringPlayer.m_oCurrentDunk.IsAlleyOop;
            }
            // Only dunks look for defenders. The code filters GameplayManager's m_aoPlayers to
            // those on a team other than the scorer's, then reports whether any of them
            // isInJumpBlockDunk. With a null scoring player the filter keeps nobody, so
            // AnyDefenders is false. Example: four players, the scorer on team A, and one team-B
            // player in a jump block on the dunk gives true.
            if (m_bIsDunk)
            {
                m_bAnyDefenders = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Where(oPlayer => scoringPlayer != null && (oPlayer.m_oMyTeam != scoringPlayer.m_oMyTeam)).Any(oPlayer => oPlayer.isInJumpBlockDunk());
            }
        }

        public bool IsEnemyOnGoldenStreak => _isEnemyOnGoldenStreak;
        public bool IsAlleyOop => m_bIsAlleyOop;
        public float ShootDistance => _shootDistance;
        public int TimeLeftOnHurryUp => _timeLeftOnHurryUp;

        public int BoostShootPoints => _boostShootPoints;
        public int ScorePoints => _scorePoints;
        public int TeamPoints => _teamPoints;
        public bool mBIsDunk => m_bIsDunk;
        public bool ScoredOnBuzzerBeater => _scoredOnBuzzerBeater;
        public int mIExtraPoints => m_iExtraPoints;
        public PlayerEntity ScoringPlayer => _scoringPlayer;

        /// <summary>
        /// Get-only and set once. It is -1 when the main constructor is called without it and 0
        /// after the parameterless constructor.
        /// </summary>
        public int GoldenStreak { get; }

        public bool IsPriorityEvent { get; set; }

        public bool AnyDefenders => m_bAnyDefenders;
    }

    /// <summary>
    /// Marks the start of a period. IsMatchStart singles out the first period, and the party
    /// modifier defaults to None but can be reassigned later through PartyModifier.
    /// </summary>
    public class QuarterStartedEvent : ICommentatorEvent
    {
        private ePartyModifier _partyModifier;
        private readonly bool m_bIsStartOfMatch;
        public QuarterStartedEvent(ePartyModifier partyModifier = ePartyModifier.None, bool bIsStartOfMatch = false)
        {
            _partyModifier = partyModifier;
            m_bIsStartOfMatch = bIsStartOfMatch;
        }

        public bool IsMatchStart => m_bIsStartOfMatch;

        public ePartyModifier PartyModifier
        {
            get => _partyModifier;
            set => _partyModifier = value;
        }
    }

    /// <summary>
    /// Carries only the ball timer at the moment of interception.
    /// </summary>
    public class BallInterceptedEvent : ICommentatorEvent
    {
        private readonly float m_fBallTimer;
        public BallInterceptedEvent(float fBallTimer) { m_fBallTimer = fBallTimer; }
        public float BallTimer => m_fBallTimer;
    }

    /// <summary>
    /// StealSuccess exposes the flag given to the constructor, so this one event type, and the one
    /// behaviour it selects, covers both outcomes.
    /// </summary>
    public class BallStoleEvent : ICommentatorEvent
    {
        private bool _isStolen;
        public BallStoleEvent(bool isStolen)
        {
            _isStolen = isStolen;
        }

        public bool IsPriorityEvent { get; set; }

        public bool StealSuccess => _isStolen;
    }

    /// <summary>
    /// Holds no data: its type alone selects the behaviour that narrates it.
    /// </summary>
    public class BallPlayerHitEvent : ICommentatorEvent
    {
        public BallPlayerHitEvent() { }
    }

    /// <summary>
    /// Describes a block with independent flags. Nothing here makes them exclusive, so several can
    /// be true at once.
    /// </summary>
    public class BallBlockedEvent : ICommentatorEvent
    {
        private bool _isGroundBlock;
        private readonly bool _isStealBlock;
        private readonly bool _isJumpBlock;
        private readonly bool _isSmackBlock;
        private readonly bool m_bIsPalmed;
        private readonly bool m_bIsDunkBlock;

        public BallBlockedEvent(bool isGroundBlock, bool isSteal, bool isJumpBlock, bool isSmackBlock, bool isDunkBlock = false, bool bIsPalmed = false)
        {
            _isGroundBlock = isGroundBlock;
            _isSmackBlock = isSmackBlock;
            _isStealBlock = isSteal;
            _isJumpBlock = isJumpBlock;
            m_bIsDunkBlock = isDunkBlock;
            m_bIsPalmed = bIsPalmed;
        }

        /// <summary>
        /// The ground-block flag is the only value that can change after construction.
        /// </summary>
        public void SetGroundBlock(bool groundBlock)
        {
            _isGroundBlock = groundBlock;
        }

        public bool IsJumpBlock => _isJumpBlock;

        public bool IsPriorityEvent { get; set; }
        public bool IsSmackBlock => _isSmackBlock;

        public bool IsDunkBlock => m_bIsDunkBlock;

        public bool IsPalmed => m_bIsPalmed;
    }

    /// <summary>
    /// Only FullSprint is exposed to handlers.
    /// </summary>
    public class MoveBallEvent : ICommentatorEvent
    {
        private readonly bool _isSprinting;
        private readonly bool _fullSprint;

        public MoveBallEvent(bool isSprinting, bool fullSprint)
        {
            _isSprinting = isSprinting;
            _fullSprint = fullSprint;
        }

        public bool FullSprint => _fullSprint;
    }

    /// <summary>
    /// Always created with IsPriorityEvent set to true, though the public setter can still change
    /// it.
    /// </summary>
    public class MatchEndedEvent : ICommentatorEvent
    {
        public MatchEndedEvent() { IsPriorityEvent = true; }

        public bool IsPriorityEvent { get; set; }
    }

    /// <summary>
    /// Carries the player credited with the rebound.
    /// </summary>
    public class ReboundEvent : ICommentatorEvent
    {
        private readonly PlayerEntity m_oPlayerRebound;
        public ReboundEvent(PlayerEntity oPlayerRebound) { m_oPlayerRebound = oPlayerRebound; }
        public PlayerEntity PlayerRebound => m_oPlayerRebound;
    }

    /// <summary>
    /// Carries only whether the player is sprinting.
    /// </summary>
    public class MovementEvent : ICommentatorEvent
    {
        private readonly bool _isSprinting;

        public MovementEvent(bool isSprinting)
        {
            _isSprinting = isSprinting;
        }

        public bool IsSprinting => _isSprinting;
    }

    /// <summary>
    /// A missed shot. The caller passes the dunk and normal-shot flags separately, and alley-oop
    /// defaults to false when omitted.
    /// </summary>
    public class FailedShootEvent : ICommentatorEvent
    {
        private readonly bool m_bIsAlleyOop;
        private readonly bool _isFailedDunk;
        private readonly bool _isNormalShoot;

        private readonly bool _isEnemyGoldenStreakBreak;
        private readonly PlayerEntity oPlayer;

        public FailedShootEvent(bool isFailedDunk, bool isNormalShoot, PlayerEntity oPlayer, bool isAlleyOop = false)
        {
            _isFailedDunk = isFailedDunk;
            _isNormalShoot = isNormalShoot;
            m_bIsAlleyOop = isAlleyOop;
            this.oPlayer = oPlayer;
        }

        public bool IsFailedDunk => _isFailedDunk;

        public bool IsNormalShoot => _isNormalShoot;
        public bool IsAlleyOop => m_bIsAlleyOop;
        public PlayerEntity PlayerFailed => oPlayer;
    }

    /// <summary>
    /// Holds no data: its type alone selects the behaviour.
    /// </summary>
    public class OutBoundsEvent : ICommentatorEvent
    {
        public OutBoundsEvent()
        {
        }
    }

    /// <summary>
    /// Has no constructor arguments. IsPriorityEvent starts false unless the sender sets it.
    /// </summary>
    public class ElectroBurstEvent: ICommentatorEvent
    {
        public bool IsPriorityEvent { get; set; }
    }

    /// <summary>
    /// IsOpening separates opening from closing, so both transitions share one event type and one
    /// behaviour.
    /// </summary>
    public class ScoringZonesEvent : ICommentatorEvent
    {
        private readonly bool _isOpening;

        public ScoringZonesEvent(bool isOpening)
        {
            _isOpening = isOpening;
        }

        public bool IsOpening => _isOpening;
    }

    /// <summary>
    /// Carries whether the bomb ball stunned someone.
    /// </summary>
    public class BombBallEvent : ICommentatorEvent
    {
        private readonly bool _isStunned;

        public BombBallEvent(bool isStunned)
        {
            _isStunned = isStunned;
        }

        public bool IsStunned => _isStunned;
    }

    /// <summary>
    /// Like ScoringZonesEvent, IsOpening lets one behaviour narrate both directions of the change.
    /// </summary>
    public class RimChangeEvent : ICommentatorEvent
    {
        private readonly bool _isOpening;

        public RimChangeEvent(bool isOpening)
        {
            _isOpening = isOpening;
        }

        public bool IsOpening => _isOpening;
    }

    /// <summary>
    /// IsGrowing separates growing from shrinking in the one behaviour for this type.
    /// </summary>
    public class DynamicThreeSizeEvent : ICommentatorEvent
    {
        private readonly bool _isGrowing;

        public DynamicThreeSizeEvent(bool isGrowing)
        {
            _isGrowing = isGrowing;
        }

        public bool IsGrowing => _isGrowing;
    }

    /// <summary>
    /// Carries only whether the ball is in hands.
    /// </summary>
    public class LiveBallEvent : ICommentatorEvent
    {
        private bool _isInHands;

        public LiveBallEvent(bool isInHands)
        {
            _isInHands = isInHands;
        }

        public bool IsInHands => _isInHands;
    }

    // This event will be launched when the player reaches a X number of made shoots in a row
    public class BoostShootEvent : ICommentatorEvent
    {
        public bool IsPriorityEvent { get; set; }
    }

    /// <summary>
    /// Every UI narration shares this single event type and so one behaviour. The kind of UI
    /// narration travels in the public eType field.
    /// </summary>
    public class UINarrationEvent : ICommentatorEvent
    {
        public UINarratorBehaviour.UINarratorBehaviourType eType;
        private int m_iTeamId;

        public UINarrationEvent(UINarratorBehaviour.UINarratorBehaviourType eType)
        {
            this.eType = eType;
        }
    }

    // Event for doing the practice mode for narration
    public class PracticeEvent : ICommentatorEvent
    {
        /// <summary>
        /// Set by whichever constructor ran: true for the rookie overload and false for the pro
        /// one. Only the matching enum field is assigned and the other keeps its default, so
        /// handlers should check IsRookie before reading either.
        /// </summary>
        private readonly bool m_bIsRookie;
        public PracticeRookieBehaviour.eRookiePractice eRookiePracticeType;
        public PracticeRookieBehaviour.eProPractice eProPracticeType;
        public PracticeEvent(PracticeRookieBehaviour.eRookiePractice eRookiePracticeType)
        {
            this.eRookiePracticeType = eRookiePracticeType;
            m_bIsRookie = true;
        }
        /// <summary>
        /// The pro overload assigns eProPracticeType and leaves the rookie flag false.
        /// </summary>
        public PracticeEvent(PracticeRookieBehaviour.eProPractice eRookiePracticeType)
        {
            eProPracticeType = eRookiePracticeType;
            m_bIsRookie = false;
        }

        public bool IsRookie => m_bIsRookie;
    }

    /// <summary>
    /// Both enums default to Empty when the caller omits them.
    /// </summary>
    public class SeasonNarrationEvent : ICommentatorEvent
    {
        public eSeasonGamesType eSeasonType;
        public eSeasonNotificationType eSeasonNotificationType;
        public SeasonNarrationEvent(eSeasonGamesType eSeasonType = eSeasonGamesType.Empty, eSeasonNotificationType eSeasonNotificationType = eSeasonNotificationType.Empty)
        {
            this.eSeasonType = eSeasonType;
            this.eSeasonNotificationType = eSeasonNotificationType;
        }
    }

    /// <summary>
    /// Carries a team id and a mascot flag, which defaults to false.
    /// </summary>
    public class TeamNarrationEvent : ICommentatorEvent
    {
        private readonly int m_iTeamId;
        private bool m_bIsMascot;

        public int TeamId => m_iTeamId;
        public bool IsMascot => m_bIsMascot;
        public TeamNarrationEvent(int iTeamId, bool bIsMascot = false)
        {
            m_iTeamId = iTeamId;
            m_bIsMascot = bIsMascot;
        }
    }

    public class NeutralPlayEvent : ICommentatorEvent
    {
        public NeutralPlayEvent()
        {
        }
    }

    /// <summary>
    /// Carries the remaining time as an integer.
    /// </summary>
    public class TimeLeftNarrationEvent : ICommentatorEvent
    {
        private readonly int m_iTimeLeft;

        public TimeLeftNarrationEvent(int iTimeLeft)
        {
            m_iTimeLeft = iTimeLeft;
        }

        public int TimeLeft => m_iTimeLeft;
    }

    /// <summary>
    /// Not an ICommentatorEvent. It carries a position getter and a default-camera flag, both as
    /// public mutable fields.
    /// </summary>
    public class CameraBehaviourChangeEvent
    {
        public IPositionGetter m_oCameraPositionGetter;
        public bool m_bUseDefaultCamera;
        public CameraBehaviourChangeEvent(IPositionGetter oGetter, bool bUseDefaultCamera)
        {
            m_oCameraPositionGetter = oGetter;
            m_bUseDefaultCamera = bUseDefaultCamera;
        }
    }

    /// <summary>
    /// A separate type from QuarterStartedEvent, so the modifier description is routed to its own
    /// behaviour even though both carry an ePartyModifier.
    /// </summary>
    public class PartyModeDescription : ICommentatorEvent
    {
        private readonly ePartyModifier m_ePartyModifier;
        public PartyModeDescription(ePartyModifier ePartyModifier)
        {
            m_ePartyModifier = ePartyModifier;
        }

        public ePartyModifier PartyModifier => m_ePartyModifier;
    }

    /// <summary>
    /// Holds no data and is not an ICommentatorEvent.
    /// </summary>
    public class PlayerShootEvent
    {
        public PlayerShootEvent()
        {
        }
    }

    /// <summary>
    /// Wraps a string in a public field and is not an ICommentatorEvent.
    /// </summary>
    public class SignalBusStringEvent
    {
        public string m_sEvent;
        public SignalBusStringEvent(string sEvent)
        {
            m_sEvent = sEvent;
        }
    }

    /// <summary>
    /// m_bUnpause holds the constructor's bIsUnPaused flag as given.
    /// </summary>
    public class OnGamePause
    {
        public bool m_bUnpause;
        public OnGamePause(bool bIsUnPaused)
        {
            m_bUnpause = bIsUnPaused;
        }
    }

    #endregion
}
