/*
 * Holds the ball's tuning values and runtime state. That includes the physics constants and
 * restitution settings, the flags set during shots, passes and scores, the history of players who
 * touched the ball, the trail and effect objects, and the bookkeeping for preset shots. The other
 * part of the class reads and writes these fields while it steps the ball, predicts its path and
 * reacts to contacts. Many NonSerialized fields are written by the simulation rather than set in
 * the inspector.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public partial class BallEntity
    {
        /// <summary>
        /// Size of the predicted trajectory array. Index 0 holds the start position, so a
        /// prediction runs at most one fewer step than this.
        /// </summary>
        private const int TRAJECTORY_POINT = 1000;
        /// <summary>
        /// Limits how deep updateStep recurses when it resolves contacts inside a single step.
        /// </summary>
        private const int MAX_BOUNCES = 10;
        /// <summary>
        /// Compared with m_fHitTimer, in seconds. A score while the last toucher is dunking counts
        /// only once more than this time has passed since the segment began.
        /// </summary>
        private const float DUNK_FIX_DISTANCE = 0.3f;
        /// <summary>
        /// Squared XZ distance, so 0.25 means within 0.5 units of the launch point.
        /// </summary>
        private const float SQR_MAX_COLLIDER_PASSING = 0.25f;
        /// <summary>
        /// Seconds the squash takes to reach full deformation.
        /// </summary>
        private const float SQUASH_TIME_TO_MAX_SQUASH = 0.2f;

        public float m_fBounceEffectMultiplier = 0.1f;

        // Physics settings.
        public float m_fRadius = 0.15f;
        public float m_fBallSkin = 0.01f;
        public float m_fGravity = -9.8f;

        /// <summary>
        /// If the vertical speed just before a floor contact is above minus this value, the ball
        /// starts rolling instead of bouncing.
        /// </summary>
        public float m_fToRollVelocityY = 0.1f;
        public float m_fRollingDeceleration = 1;
        /// <summary>
        /// Horizontal speed that normalizes the input to the rolling deceleration curve.
        /// </summary>
        public float m_fRollingThresholdSpeed = 5;

        /// <summary>
        /// Both values are multiplied by the collider's bounciness when the collider has a physic
        /// material.
        /// </summary>
        public float m_fBounceRestitutionXZ = 0.9f;
        public float m_fBounceRestitutionY = 0.7f;
        /// <summary>
        /// Damping applied on a score: the whole velocity is scaled by the first value, then X and
        /// Z are scaled again by the second.
        /// </summary>
        public float m_fSNetRestitution = 0.6f;
        public float m_fSXZNetRestitution = 0.65f;

        public float m_fReboundFail;
        
        public float m_fFriction;
        public float m_fMass;

        // Bounce theshold.
        public float m_fCheckBodyCollisionsSpeed = 10f;
        public Vector2 m_vBodyCollisionRestitution;
        public AnimationCurve m_oVelocityToNormalizedRollingDecelerationMultiplier;

        /// <summary>
        /// Range, in degrees, of the random turn applied by deflectHit.
        /// </summary>
        public Vector2 m_vDeflectRange = new Vector2(45f, 110f);
        [NonSerialized] public float m_fDribbledTime;

        public Transform m_oBallSquash;
        public Animator m_oBallSquashAnimator;
        public Transform m_oBallViusalsParent;

        public GameObject m_oSetStandardBall;
        public GameObject m_oSetLiveBall;
        public GameObject m_oSetNormal;
        public GameObject m_oBoomBallPrepare;
        public GameObject m_oBoomBallActivate;
        public GameObject m_oShockBallPrepare;
        public GameObject m_oShockBallActivate;
        public GameObject m_oLiveBallPrepare;
        public GameObject m_oLiveBallActivate;

        /// <summary>
        /// Set from Time.fixedDeltaTime in Awake; each trajectory point is one PERIOD apart.
        /// </summary>
        [SerializeField] public float PERIOD;
        [NonSerialized] public Vector3 m_v3Velocity;
        private Vector3 m_v3PreviousVelocity;
        /// <summary>
        /// Friction divided by mass, computed once in Awake and passed to every parabola
        /// evaluation.
        /// </summary>
        [NonSerialized] public float m_fFrictionByMass;
        /// <summary>
        /// Start of the current parabola segment. Together with the hit velocity and m_fHitTimer,
        /// it defines the live position.
        /// </summary>
        public Vector3 m_vHitInitialPosition;
        [SerializeField] private Vector3 m_vHitInitialVelocity;
        private bool m_bRolling;

        // Game states.
        [NonSerialized] public bool m_bFailing;
        [NonSerialized] public bool m_bCleanShot;
        [NonSerialized] public bool m_bHitOnHoop;
        [NonSerialized] public bool m_bHitOnBoard;
        /// <summary>
        /// End of the last swept segment; the next sphere cast starts from here.
        /// </summary>
        [NonSerialized] public Vector3 m_vLastCheckedPosition;
        [NonSerialized] public Vector3 m_vFirstFixedAfterUpdatePosition;
        [NonSerialized] public bool m_bScoreIn;
        [NonSerialized] public bool m_bScoreInPrediction;

        // Components.
        private Transform m_oTransform;

        // Control variables.
        [SerializeField] private eBallState m_eBallState;
        private PlayerEntity m_oPlayerOwner;
        private int m_iMaxCountLastTouchedPlayers = 5;
        /// <summary>
        /// Newest toucher first, capped at m_iMaxCountLastTouchedPlayers entries.
        /// </summary>
        private List<PlayerEntity> m_aoLastPlayerTouched = new List<PlayerEntity>();
        private PlayerEntity m_oPassTarget;
        [NonSerialized] public Vector2 m_vLastPlayerTouchedPosition;
        [NonSerialized] public eHitBall m_eLastHitType;

        /// <summary>
        /// False while a freshly taken ball is still gliding to the owner's anchor at
        /// m_vMoveToZeroSpeed units per second.
        /// </summary>
        private bool m_bForcedToZero = true;
        private float m_vMoveToZeroSpeed = 5;

        private bool m_bPositionForcedForFormation;
        private Vector3 m_v3PositionForFormation;

        /// <summary>
        /// Bounds for trajectory queries: the last point before the path first leaves the court,
        /// and the point where the predicted ball stops.
        /// </summary>
        [NonSerialized] public int m_iLastPointInsideCourt;
        [NonSerialized] public int m_iLastPredictedPoint;

        [NonSerialized] public Vector2 m_vFirstBounce;
        [NonSerialized] public float m_fMaxHeight;
        [NonSerialized] public bool m_bHighestPointSaved;

        /// <summary>
        /// Target toward which the first floor bounce of a bounce pass is redirected.
        /// </summary>
        [NonSerialized] public Vector3 m_vTargetAfterBouncePass = Vector3.zero;
        [NonSerialized] public float m_fBounceThrowThrust = 10;
        [NonSerialized] public float m_fBouncePassRestitution = 1.1f;

        [NonSerialized] public Vector3 m_vTargetAfterHitBoardShot = Vector3.zero;
        [NonSerialized] public float m_fHitBoardShotRestitution = 1.25f;

        public float m_fMaxIntensitySpeed = 60;
        /// <summary>
        /// Seconds since the current parabola segment began; reset on every contact.
        /// </summary>
        private float m_fHitTimer;

        [NonSerialized] public bool m_bExternalUpdate;
        public Transform m_oBallsParent;

        [NonSerialized] public bool m_bForceInstantTrajectoryDraw;

        public float m_fMinReboundThrust = 1;
        public float m_fMaxReboundThrust = 3;

        public AnimationCurve m_oTimeToReachSuccessShot;

        [SerializeField] private List<GameObject> m_aoTrails = new List<GameObject>();
        public AnimationCurve m_oNetMovementIntensityByVelocity;

        [SerializeField] private PredictionPoint[] m_aoPoints;

        private RaycastHit m_oLastHitInfo;

        public AnimationCurve m_oNetRestitutionCurve;

        public GameObject m_oBounceEvents;
        public GameObject m_oHitBoardEvents;
        public GameObject m_oHitHoopEvents;
        public GameObject m_oScoreEvents;
        public GameObject m_oFailedShootEvent;

        [NonSerialized] public bool m_bUpdateAfterFixedDone;

        public float m_fMaxReachableHeight;
        [SerializeField] private BallVisualDebug m_oVisualDebug = null;

        [NonSerialized] public bool m_bIsBouncePass;
        [NonSerialized] public bool m_bIsBoardShot;

        public GameObject m_oJumpBallRoot;
        public List<Image> m_aoJumpBallFill;

        public GameObject m_oPracticeMarkRoot;
        public Image m_oArrowMark;

        private bool m_bTrailVisible;
        private int m_iCurrentTrail;
        private bool m_bIsEvaluatingShootForPreset;

        private bool m_bIsPredictionPresetShoot;
        private bool m_bIsRealShootAsPreset;

        /// <summary>
        /// Makes sure only the first floor contact after a predicted score is stored.
        /// </summary>
        private bool m_bFirstGroundHitRead = false;

        [NonSerialized] public int m_iHitsOnHoop;
        [NonSerialized] public int m_iHitsOnBoard;
        [NonSerialized] public int m_iHitsOnBoardAndHoop;
        /// <summary>
        /// Board plus hoop contacts counted during the last prediction.
        /// </summary>
        [NonSerialized] public int m_iLastSimulationHitsOnBoardAndHoop;

        private Vector3 m_v3FirstPositionOnHit;
        private Vector3 m_v3ForceOnFirstBounce;

        private Vector3 m_v3FirstHitOnFloorAfterScore;

        private Vector3 m_v3TargetShoot;
        private PresetPoint.PresetValues m_oPresetValues;

        private Vector3 m_v3LastSquashedPoint;
        private string m_sAnimation;
        private bool m_bAnimatedBounceSoundDone;

        public Vector2 m_v2TopDisplacement;
        public Vector2 m_v2ScoreHitGroundDisplacement;

        private Coroutine m_oSquashCoroutine;
    }
}
