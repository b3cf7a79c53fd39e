/*
 * Predicts, on a timer while the ball is in play, which team will reach the ball first. It steps
 * along the ball's predicted path and asks each team for its quickest player. The result is kept
 * in m_oPrediction for the rest of the AI to read. When the predicted team changes, players in
 * cover or losing-marker states are sent back to moving. Each update also runs timed losing-marker
 * and cover passes for the team in possession and its rival, using that team's predicted player.
 * initialize must run first because it caches the ball that update and the prediction read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce {
public class AIManager : SceneSingleton<AIManager>
{
    [Header("Possession Prediction")]
    [SerializeField] private float m_fPlayerTouchedCompensationTime = 0.3f;
    /// <summary>
    /// Gates how often update recomputes the prediction and checks for a possession change;
    /// recheckAIStates bypasses it.
    /// </summary>
    [SerializeField] private SimpleTimer m_oPredictionTimer;
    /// <summary>
    /// Upper bound on the number of ball positions sampled per prediction pass.
    /// </summary>
    [SerializeField] private int m_iMaxPredictionIterations = 20;
    /// <summary>
    /// Time ahead, in seconds, of the first sampled ball position.
    /// </summary>
    [SerializeField] private float m_fPredictedPossessionStartingTime = 0.5f;
    /// <summary>
    /// Ground distance between consecutive samples; it is turned into a time step by dividing by
    /// the ball's horizontal speed.
    /// </summary>
    [SerializeField] private float m_fPredictedPossessionTimeIncreaseInMeters = 1.5f;
    
    /// <summary>
    /// Latest prediction, read by update, recheckAIStates and getExpectedPlayerOwner, and reset at
    /// the start of every prediction pass.
    /// </summary>
    public PredictionResult m_oPrediction = new PredictionResult();
    /// <summary>
    /// Scratch result filled for each sample before it is committed into m_oPrediction.
    /// </summary>
    private PredictionResult m_oPredictionTemp = new PredictionResult();

    [Header("play intensity")] 
    public float m_fPlayIntensityModifier;
    /// <summary>
    /// Scales the curve output in getCourtDistanceIntensity.
    /// </summary>
    [SerializeField] private float m_fDistanceToEndIntensityMax = 50;
    [SerializeField] private AnimationCurve m_oDistanceToEndNToIntensityN;

    [Header("other stuff")] 
    [SerializeField] private Vector2 m_vDistanceTrajectoryRisk;

    [Header("losing markers")] 
    [SerializeField] private SimpleTimer m_oLosingMarkersOffensiveTimedValue;
    [SerializeField] private SimpleTimer m_oLosingMarkersDefensiveTimedValue;

    [Header("defending cover")] 
    [SerializeField] private AnimationCurve m_oBallToEndFieldNToPlayersCovering;
    public float m_fQuickStealCoverIntensity = 50;
    [SerializeField] private SimpleTimer m_oCoverTimer;
    [SerializeField] private float m_fMaxDistanceToPlayerGoCovering = 8f;
    public float m_fNotBestCoveringPlayerIntensityModifier = -15;
    
    /// <summary>
    /// Reused list, cleared at the start of every cover pass.
    /// </summary>
    private List<PlayerEntity> m_aoPlayersCovering = new List<PlayerEntity>();

    private BallEntity m_oBall;
    /// <summary>
    /// Possession seen on the previous timed check, compared against the new prediction to detect
    /// changes.
    /// </summary>
    private ePredictedPossession m_iPreviousPossession;
    private PlayerEntity m_oShotPlayer;
    /// <summary>
    /// True when the last recheck request came without a shot player.
    /// </summary>
    private bool m_bSoftRecheck;

    [NonSerialized] public bool m_bMustRecheckAI;

    [NonSerialized] public TimedBool m_oShotJustDone = new TimedBool();

    /// <summary>
    /// Boolean that reads true until a game-time deadline passes. Example: set(0.5) at GameTime 10
    /// keeps Value true while GameTime is below 10.5; the deadline starts at zero.
    /// </summary>
    public class TimedBool 
    {
        private float m_fResetTimeStamp;

        public bool Value 
        {
            get { return GameplayManager.GameTime < m_fResetTimeStamp; }
        }

        public void set(float _fDeltaTimeToReset) 
        {
            m_fResetTimeStamp = GameplayManager.GameTime + _fDeltaTimeToReset;
        }
    }

    public void initialize() 
    {
        // Runs the singleton base setup here, then resets the prediction so the first timed check
        // starts from a reset state.
        base.Awake();
        
        m_oPrediction.reset();
        // The defensive losing-marker timer starts with its counter set to its full configured
        // time.
        m_oLosingMarkersDefensiveTimedValue.m_fTimer = m_oLosingMarkersDefensiveTimedValue.m_fTime;

        m_oBall = GameUtils.ms_oBall;
    }

    public void update() 
    {
        // Nothing runs, timers included, while the ball is out of play.
        if (!StateMachineSingleton<GameplayManager>.Instance.BallInPlay) 
        {
            return;
        }

        // Prediction and possession-change check happen only when the prediction timer fires, in
        // this order, so checkPossessionChange compares the fresh prediction.
        if (m_oPredictionTimer.updateTimer()) 
        {
            updatePredictedPossession();
            checkPossessionChange();
        }

        TeamEntity oTeamWithPossession = StateMachineSingleton<GameplayManager>.Instance.TeamPossession;
        if (oTeamWithPossession != null) 
        {
            // Picks the predicted player of the team in possession (player1 for team index 0,
            // player2 otherwise) whichever team the prediction favours; the losing-marker pass
            // works on the possessing team and the cover pass on its rival.
            updateLosingMarkers(oTeamWithPossession, oTeamWithPossession.m_iTeamIndex == 0 ? m_oPrediction.m_oPlayer1 : m_oPrediction.m_oPlayer2);
            updateTeamCover(oTeamWithPossession.getRivalTeam(), oTeamWithPossession.m_iTeamIndex == 0 ? m_oPrediction.m_oPlayer1 : m_oPrediction.m_oPlayer2);
        }

        DebugDraw();
    }

   
    /// <summary>
    /// At each sample, a team's quickest player counts as reaching the ball when he arrives at or
    /// before the sample time. The first sample only one team reaches sets that team and starts a
    /// confirmation. The search then continues to the next sample someone reaches. If both teams
    /// reach it, the earlier team result stands; if one team alone reaches it, that team replaces
    /// it. Both teams reaching before any single-team hit gives Uncertain, as does no hit at all.
    /// _bForcePrediction skips the ball-in-play check.
    /// </summary>
    public void updatePredictedPossession(bool _bForcePrediction = false) 
    {
        if (!_bForcePrediction && !StateMachineSingleton<GameplayManager>.Instance.BallInPlay) 
        {
            return;
        }

        var aoTeams = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams;
        TeamEntity oTeam1 = aoTeams[0];
        TeamEntity oTeam2 = aoTeams[1];
    
        Vector3 vBallPos = m_oBall.transform.position;
    
        // First sample is m_fPredictedPossessionStartingTime ahead; getBallPosAtTime takes the
        // time by ref and may adjust it.
        float fCurrentCheckTime = m_fPredictedPossessionStartingTime;

        m_oPrediction.reset();
        m_oPredictionTemp.reset();
        
    
        bool bDoubleCheckStarted = false;

        for(int i = 0; i < m_iMaxPredictionIterations; i++)
        {
            // The returned position is stored in the scratch result with the sample time, and its
            // XZ projection is what players are measured against.
            GameUtils.ms_oBall.getBallPosAtTime(ref fCurrentCheckTime, out vBallPos, 2.5f);
            Vector2 vBallPosXZ = vBallPos.toVector2xz();
            m_oPredictionTemp.m_v3BallPosition = vBallPos;
            m_oPredictionTemp.m_fPredictedTime = fCurrentCheckTime;

            (m_oPredictionTemp.m_oPlayer1, m_oPredictionTemp.m_fTime1) = oTeam1.getQuickestPlayerToReach(vBallPosXZ, fCurrentCheckTime, m_fPlayerTouchedCompensationTime);
            m_oPredictionTemp.m_iReachability1 = getPredictedReachability(m_oPredictionTemp.m_oPlayer1, fCurrentCheckTime, 
                                                                          m_oPredictionTemp.m_fTime1 - fCurrentCheckTime, vBallPos);

            (m_oPredictionTemp.m_oPlayer2, m_oPredictionTemp.m_fTime2) = oTeam2.getQuickestPlayerToReach(vBallPosXZ, fCurrentCheckTime, m_fPlayerTouchedCompensationTime);
            m_oPredictionTemp.m_iReachability2 = getPredictedReachability(m_oPredictionTemp.m_oPlayer2, fCurrentCheckTime, 
                                                                          m_oPredictionTemp.m_fTime2 - fCurrentCheckTime, vBallPos);

            // Point is uncertain (still not clear who owns the ball)
            if (m_oPredictionTemp.m_iReachability1 == ePredictedReachability.Yes && m_oPredictionTemp.m_iReachability2 == ePredictedReachability.Yes)
            {
                // A single-team result from an earlier sample is already held, so both teams
                // reaching now keeps that team.
                if (bDoubleCheckStarted) break;
                
                // Contested on the first hit: the prediction is Uncertain with this sample's
                // players and times.
                m_oPrediction.set(ePredictedPossession.Uncertain, m_oPredictionTemp);
                break;
            }
            // The guy is quick enough to reach it or the other one is already the owner
            else if (m_oPredictionTemp.m_iReachability1 == ePredictedReachability.Yes || m_oPredictionTemp.m_iReachability2 == ePredictedReachability.Yes)
            {
                // Only one team reaches here; m_oPrediction is overwritten even during
                // confirmation, so the later single-team hit wins.
                ePredictedPossession iPossession = m_oPredictionTemp.m_iReachability1 == ePredictedReachability.Yes ? ePredictedPossession.Team1 : ePredictedPossession.Team2;
                m_oPrediction.set(iPossession, m_oPredictionTemp);

                // A second single-team hit ends the search; the first one only arms confirmation.
                if (bDoubleCheckStarted) break;
                bDoubleCheckStarted = true;
            }

            // A ball with near-zero horizontal speed is stepped by a fixed 0.3 s, which also
            // avoids dividing by zero below.
            if (UnityUtils.toVector2xz(GameUtils.ms_oBall.m_v3Velocity).magnitude.approximately(0f)) 
            {
                fCurrentCheckTime += 0.3f;
            }
            else 
            {
                // The step keeps samples about m_fPredictedPossessionTimeIncreaseInMeters apart on
                // the ground: at 1.5 m and 6 m/s the step is 0.25 s. The speed used is the ball's
                // current velocity, not the velocity at the sampled time.
                fCurrentCheckTime += m_fPredictedPossessionTimeIncreaseInMeters / UnityUtils.toVector2xz(GameUtils.ms_oBall.m_v3Velocity).magnitude;
            }
        }

        // With no single-team hit, Uncertain is recorded with the last sample; if the first hit
        // was contested, Uncertain is applied again.
        if(!bDoubleCheckStarted) m_oPrediction.set(ePredictedPossession.Uncertain, m_oPredictionTemp);
    }

    /// <summary>
    /// Yes when _fRelativeToBallTime (player time minus sample time) is zero or negative; e.g. a
    /// player arriving at 0.8 s for a 1.0 s sample gives -0.2 and Yes.
    /// </summary>
    private ePredictedReachability getPredictedReachability(PlayerEntity _oPlayer, float _fCurrentCheckTime, float _fRelativeToBallTime, Vector3 _vBallPosition)
    {
        if(_fRelativeToBallTime <= 0) return ePredictedReachability.Yes;
        return ePredictedReachability.No;
    }

    /// <summary>
    /// Fires win and lose calls only on transitions. Team2 to Team1, or the reverse, makes one team
    /// win and the other lose. Uncertain to a team only makes that team win. A change to Uncertain
    /// fires nothing. The previous value is updated on every call.
    /// </summary>
    private void checkPossessionChange() 
    {
        if (m_iPreviousPossession != m_oPrediction.m_iPossession) 
        {
            if (m_oPrediction.m_iPossession == ePredictedPossession.Team1) {
                if (m_iPreviousPossession == ePredictedPossession.Team2) {
                    teamWinsPossession(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0]);
                    teamLosesPossession(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1]);
                }
                else if (m_iPreviousPossession == ePredictedPossession.Uncertain) {
                    teamWinsPossession(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0]);
                }
            }
            else if (m_oPrediction.m_iPossession == ePredictedPossession.Team2) {
                if (m_iPreviousPossession == ePredictedPossession.Team1) 
                {
                    teamWinsPossession(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1]);
                    teamLosesPossession(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0]);
                }
                else if (m_iPreviousPossession == ePredictedPossession.Uncertain) {
                    teamWinsPossession(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1]);
                }
            }
        }
        m_iPreviousPossession = m_oPrediction.m_iPossession;
    }

    /// <summary>
    /// Sends each player of the team currently in a losing-marker state back to moving.
    /// </summary>
    private void teamLosesPossession(TeamEntity _oTeam) 
    {
        PlayerEntity[] aoPlayers = _oTeam.m_aoPlayers;

        for (int i = 0; i < aoPlayers.Length; i++) 
        {
            if (aoPlayers[i].isInLosingMarker()) 
            {
                aoPlayers[i].toMove();
            }
        }
    }

    /// <summary>
    /// Sends each player of the team currently covering back to moving.
    /// </summary>
    private void teamWinsPossession(TeamEntity _oTeam) 
    {
        PlayerEntity[] aoPlayers = _oTeam.m_aoPlayers;

        for (int i = 0; i < aoPlayers.Length; i++) 
        {
            if (aoPlayers[i].isInCover())
            {
                aoPlayers[i].toMove();
            }
        }
    }

    /// <summary>
    /// Runs only when losing markers are enabled, a predicted player exists and the offensive timer
    /// fires. Teammates are visited nearest-first from the predicted player. Only the first one
    /// that is not the predicted player, not already losing his marker, not receiving, not human
    /// and not holding the ball is processed.
    /// </summary>
    private void updateLosingMarkers(TeamEntity _oTeam, PlayerEntity _oPredictedPlayer) 
    {
        if(StateMachineSingleton<GameplayManager>.Instance.m_bDisableAILoseMarkers) return;

        if (_oPredictedPlayer == null) 
        {
            return;
        }

        if (!m_oLosingMarkersOffensiveTimedValue.updateTimer()) 
        {
            return;
        }

        PlayerEntity[] aoPlayers = _oTeam.getPlayersSortedBy(eSortPlayers.ByDistance, _oPredictedPlayer.m_vPosXZ);
        
        for (int i = 0; i < aoPlayers.Length; i++) 
        {
            if (aoPlayers[i] != _oPredictedPlayer && !aoPlayers[i].isInLosingMarker() 
                                                  && !aoPlayers[i].isReceiving() && !aoPlayers[i].isHuman() 
                                                  && !aoPlayers[i].hasTheBall()) 
            {
                // Intensity plus a random -30 to 30 must exceed 50; e.g. intensity 65 passes
                // unless the roll is below -15.
                bool bHumanLoseMarker = getCourtDistanceIntensity(_oPredictedPlayer) + RandomUtils.range(-30f, 30f) > 50;
                aoPlayers[i].popDebugText("losing marker offensive " + bHumanLoseMarker);
                break;
            }
        }
    }
    
    /// <summary>
    /// Tries iChecks directions spread evenly over _fAngle degrees, centred on _vDirection. It
    /// returns the one whose forward segment of _fForwardDistance gets the highest segment-to-rival
    /// value. Results within 0.1 of the best prefer the smaller deviation from _vDirection.
    /// Example: 90 degrees and 10 checks give offsets -45, -35, ... 45 in steps of 10.
    /// </summary>
    public Vector2 getFreeestDirection(PlayerEntity _oPlayer, Vector2 _vDirection, float _fAngle, 
                                       float _fForwardDistance = 10, float _fMaxBestDistance = 5, int iChecks = 10) 
    {
        PlayerEntity[] aoPlayers = _oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers;
        Vector2 vPosition = _oPlayer.m_vPosXZ;
        float fMinAngle = -_fAngle * 0.5f;
        float fStep = _fAngle / (iChecks - 1);

        // Starting at zero means a first result of zero still enters the tie branch, where the
        // MaxValue difference lets it win.
        float fBestResult = 0;
        int iBestDirectionIndex = 0;
        float fBestDirectionDifference = float.MaxValue;
        
        for (int i = 0; i < iChecks; i++) 
        {
            float fAngle = fMinAngle + fStep * i;
            Vector2 vDirection = Utils.rotateClockwise(_vDirection, fAngle);
            
            float fResult = GameUtils.getSqrDistanceFromSegmentToPlayer(vPosition, vPosition + vDirection * _fForwardDistance, aoPlayers);
            if (fResult > fBestResult) 
            {
                fBestResult = fResult;
                fBestDirectionDifference = UnityUtils.angleDifference(_vDirection, vDirection);
                iBestDirectionIndex = i;
            }
            else if (UnityUtils.difference(fResult, fBestResult) < 0.1f) 
            {
                float fAngleDifference = UnityUtils.angleDifference(_vDirection, vDirection);
                if (fAngleDifference < fBestDirectionDifference) 
                {
                    fBestDirectionDifference = fAngleDifference;
                    fBestResult = fResult;
                    iBestDirectionIndex = i;
                }
            }
        }
        return Utils.rotateClockwise(_vDirection, fMinAngle + fStep * iBestDirectionIndex);
    }

    /// <summary>
    /// Runs only when covers are enabled, a player to cover exists and the cover timer fires.
    /// </summary>
    private void updateTeamCover(TeamEntity _oTeamDefending, PlayerEntity _oPlayerToCover) 
    {
        if(StateMachineSingleton<GameplayManager>.Instance.m_bDisableAICovers) return;
        
        if (_oPlayerToCover == null) 
        {
            return;
        }

        if (!m_oCoverTimer.updateTimer()) 
        {
            return;
        }
        // Covers a look-ahead point: 0.3 s of the player's velocity plus 4 m toward the hoop he
        // attacks; e.g. a standing player gets a point 4 m ahead of him in that direction.
        Vector2 vCoverLookAheadPlayerPosition = _oPlayerToCover.m_vPosXZ + _oPlayerToCover.m_vVelocity*0.3f + GameUtils.getRivalHoopDirection(_oPlayerToCover) * 4f;

        PlayerEntity[] aoPlayersSortedByDistance = _oTeamDefending.getPlayersSortedBy(eSortPlayers.ByDistance, vCoverLookAheadPlayerPosition);
        PlayerEntity[] aoPlayers = _oTeamDefending.m_aoPlayers;


        // Snapshot of the defenders already covering before this pass.
        m_aoPlayersCovering.Clear();
        for (int i = 0; i < aoPlayers.Length; i++) 
        {
            if (aoPlayers[i].isInCover()) 
            {
                m_aoPlayersCovering.Add(aoPlayers[i]);
            }
        }

        float fDistanceToEnd = GameUtils.getDistanceToEndFieldNormalized(GameUtils.ms_oBall, _oTeamDefending);
        // Curve output floored to a player count; e.g. 2.7 gives 2.
        int iPlayerCoverAmount = Mathf.FloorToInt(m_oBallToEndFieldNToPlayersCovering.Evaluate(fDistanceToEnd));
        int iAmountOfPlayers = _oTeamDefending.m_aoPlayers.Length;
        for (int i = 0; i < iAmountOfPlayers; i++) 
        {
            if (i < iPlayerCoverAmount) 
            {
                if (!m_aoPlayersCovering.Contains(aoPlayersSortedByDistance[i]) 
                    && !aoPlayersSortedByDistance[i].isReceiving() && i != 0 
                    && GameUtils.distanceXZ(aoPlayersSortedByDistance[i], vCoverLookAheadPlayerPosition) >= m_fMaxDistanceToPlayerGoCovering) 
                {
                }
            }
            else 
            {
                if (aoPlayersSortedByDistance[i].isInCover()) 
                {
                }
            }
        }
    }
    

    /// <summary>
    /// Returns the predicted player of the predicted team, or _oDefaultReturn when possession is
    /// Uncertain or any other value.
    /// </summary>
    public PlayerEntity getExpectedPlayerOwner(PlayerEntity _oDefaultReturn = null) 
    {
        switch (m_oPrediction.m_iPossession) 
        {
            case ePredictedPossession.Team1:
                return m_oPrediction.m_oPlayer1;
            case ePredictedPossession.Team2:
                return m_oPrediction.m_oPlayer2;
            case ePredictedPossession.Uncertain:
            default:
                return _oDefaultReturn;
        }
    }
    

    /// <summary>
    /// Flags a recheck; a null shot player makes it soft and leaves the previously stored shot
    /// player in place.
    /// </summary>
    public void recheckAI(PlayerEntity oShotPlayer) 
    {
        m_bMustRecheckAI = true;
        m_bSoftRecheck = oShotPlayer == null;
        if (oShotPlayer != null) { m_oShotPlayer = oShotPlayer; }
    }

    /// <summary>
    /// Repeats the recheck with the stored shot player, so it is soft only if none was ever stored.
    /// </summary>
    public void onMotionFailed() 
    {
        Debug.Log("RECHECK AI on motion failed");
        recheckAI(m_oShotPlayer);
    }

    /// <summary>
    /// Forced re-prediction followed, for a non-rebound shot, by a cover pass. The flag is cleared
    /// only at the end, so it stays set if the ball is out of play.
    /// </summary>
    public void recheckAIStates() 
    {
        if (!StateMachineSingleton<GameplayManager>.Instance.BallInPlay) 
        {
            return;
        }

        // Reaction times are refreshed before the forced prediction runs.
        StateMachineSingleton<GameplayManager>.Instance.calculatePlayerReactionTimes();

        updatePredictedPossession(true);
        
        eHitBall eLastHitType = m_oBall.m_eLastHitType;

        // The cover pass needs the shooter to be his team's predicted player and able to reach the
        // ball, and the rival's predicted player to belong to a CPU-only team; updateTeamCover is
        // still gated by its own timer.
        if (m_oShotPlayer != null && eLastHitType != eHitBall.Rebound) 
        {
            if (m_oShotPlayer == m_oPrediction.m_oPlayer1 && m_oPrediction.m_iReachability1 == ePredictedReachability.Yes ||
                m_oShotPlayer == m_oPrediction.m_oPlayer2 && m_oPrediction.m_iReachability2 == ePredictedReachability.Yes) 
            {
                if (StateMachineSingleton<GameplayManager>.Instance.m_aoTeams.Count > 1) 
                {
                    PlayerEntity oThemPlayer = m_oShotPlayer.m_oMyTeam.getRivalTeam().getPredictedPlayer();
                    if (oThemPlayer != null && oThemPlayer.m_oMyTeam.isCpuOnlyTeam()) 
                    {
                        PlayerEntity oPlayerToCover = m_oShotPlayer.m_oMyTeam.getPredictedPlayer();
                        updateTeamCover(oThemPlayer.m_oMyTeam, oPlayerToCover);
                    }
                }
            }
        }
        m_bMustRecheckAI = false;
    }

    /// <summary>
    /// Returns 40 plus the distance curve times m_fDistanceToEndIntensityMax. The distance is to
    /// the opposite end when the player's team attacks, and to its own end otherwise. Example:
    /// curve 0.6 and max 50 give 70.
    /// </summary>
    public float getCourtDistanceIntensity(PlayerEntity _oPlayer, float _fPredictionMultiplier = 0f)
    {
        float fFinal = 40;

        float fDistanceToEnd = _oPlayer.m_oMyTeam.isAttacking() ? SceneSingleton<CourtManager>.Instance.getDistanceToOppositeEndNormalized(_oPlayer) : SceneSingleton<CourtManager>.Instance.getDistanceToOwnEndNormalized(_oPlayer);
        float fDistanceToEndIntensity = m_oDistanceToEndNToIntensityN.Evaluate(fDistanceToEnd) * m_fDistanceToEndIntensityMax;

        fFinal += fDistanceToEndIntensity;
        return fFinal;
    }

    public float getMatchAndResultPlayIntensity(PlayerEntity _oPlayer) 
    {
        return 0;
    }
    
    
    private void DebugDraw() 
    {
    }

}
}
