/*
 * Extension helpers that connect a team to its AIDifficultyState, which holds cooldowns,
 * probabilities and offsets keyed by identifier. Event hooks restart timers when the ball changes
 * hands or record a false result after a pass, and query helpers evaluate the current probability.
 * updateAI treats every cooldown the same way: once it expires, it is restarted from the current
 * game time and its probability is reset. It then lets the active party modifier adjust the team
 * and finally reassigns defensive covers.
 */
using UnityEngine;

namespace bounce
{

public static class TeamAI
{

//*************************************************************************************
public static void onTakeBall( TeamEntity _oTeam )
{
    // Restarts this team's cover update timer, which updateCovers checks before reassigning
    // defenders.
    _oTeam.AIDifficultyState.resetTimeToUpdateCovers();
}

//*************************************************************************************
public static void onPlayerTakeBall( TeamEntity _oTeam )
{
    // Restarts the rival team's STEAL cooldown, not this team's, from the current game time.
    _oTeam.getRivalTeam().AIDifficultyState.restartCooldown(
        AIDifficultyTeamState.eCooldownIdentifier.STEAL,
        GameplayManager.GameTime );
}

//*************************************************************************************
public static bool canReboundPass( this TeamEntity _oTeam )
{
    // Evaluates the REBOUND_PASS probability. onReboundPass overwrites its result with false, and
    // updateReboundPass resets it when its cooldown expires.
    return _oTeam.AIDifficultyState.evaluateProbability( AIDifficultyTeamState.eProbabilityIdentifier.REBOUND_PASS );
}

//*************************************************************************************
public static void onReboundPass( this TeamEntity _oTeam )
{
    // Stores false as the REBOUND_PASS result. In this class, the only reset of that probability
    // happens in updateReboundPass, after its cooldown expires.
    _oTeam.AIDifficultyState.setProbabilityResult(
        AIDifficultyTeamState.eProbabilityIdentifier.REBOUND_PASS,
        false );
}

//*************************************************************************************
public static bool canShootPass( this TeamEntity _oTeam )
{
    // Same scheme as canReboundPass, for the SHOT_PASS probability.
    return _oTeam.AIDifficultyState.evaluateProbability( AIDifficultyTeamState.eProbabilityIdentifier.SHOT_PASS );
}

//*************************************************************************************
public static void onShootPass( this TeamEntity _oTeam )
{
    // Stores false for SHOT_PASS until updateShotPass resets it.
    _oTeam.AIDifficultyState.setProbabilityResult(
        AIDifficultyTeamState.eProbabilityIdentifier.SHOT_PASS,
        false );
}

//*************************************************************************************
public static Vector3 getOffsetBallPosition( this TeamEntity _oTeam, Vector3 _v3BallPosition )
{
    // Returns the ball position unchanged unless the shared ball is rebounding and the REBOUND
    // offset is positive. In that case the point is moved that far in the xz plane toward a
    // backboard, and the original height is kept.
    Vector3 v3Position = _v3BallPosition;

    BallEntity oBall = GameUtils.ms_oBall;
    if ( oBall.BallState == eBallState.Rebound )
    {
        float fOffset = _oTeam.AIDifficultyState.evaluateOffset( AIDifficultyTeamState.eOffsetIdentifier.REBOUND );
        if ( fOffset > 0f )
        {
            CourtManager oCourtManager = SceneSingleton<CourtManager>.Instance;
            // A negative ball x asks for the board flagged true. The direction runs from the ball
            // toward that board.
            bool bRightBoard = _v3BallPosition.x < 0f;
            var v2Destination = Utils.xz( oCourtManager.getBoardPosition( bRightBoard ) );
            var v2Direction = ( v2Destination - Utils.xz( _v3BallPosition ) ).normalized;
            // Example: with an offset of 0.5 and the board lying straight along -x from the ball,
            // the result moves 0.5 along -x.
            v3Position += Utils.toVector3xz( v2Direction ) * fOffset;
        }
    }

    return v3Position;
}

//*************************************************************************************
public static void updateAI(this TeamEntity _oTeam)
{
    // One game-time sample is shared by every cooldown check in this pass, while the cover update
    // below receives Time.deltaTime instead.
    float fCurrentTime = GameplayManager.GameTime;

    _oTeam.updateJumpBlockShot( fCurrentTime );
    _oTeam.updateJumpBlockDunk( fCurrentTime );
    _oTeam.updateReboundData( fCurrentTime );
    _oTeam.updateInterceptPass( fCurrentTime );
    _oTeam.updateAlleyOop( fCurrentTime );
    _oTeam.updateReboundPass( fCurrentTime );
    _oTeam.updateDunk( fCurrentTime );
    _oTeam.updateShotPass( fCurrentTime );
    _oTeam.updatePartyMode();
    // Covers run last, after every cooldown and the party modifier have been updated.
    TeamCoverTargetUpdater.updateCovers( _oTeam, Time.deltaTime );
}

//*************************************************************************************
static void updateJumpBlockShot( this TeamEntity _oTeam, float _fCurrentTime )
{
    // Pattern shared by the update helpers: an expired cooldown is restarted at the current time,
    // and its probability is reset in the same step, so both begin the new period together.
    if ( _oTeam.AIDifficultyState.isCooldownExpired(
             AIDifficultyTeamState.eCooldownIdentifier.JUMP_BLOCK_SHOT,
             _fCurrentTime ) )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.JUMP_BLOCK_SHOT,
            _fCurrentTime );
        _oTeam.AIDifficultyState.resetProbability( AIDifficultyTeamState.eProbabilityIdentifier.JUMP_BLOCK_SHOT );
    }
}

//*************************************************************************************
static void updateJumpBlockDunk( this TeamEntity _oTeam, float _fCurrentTime )
{
    if ( _oTeam.AIDifficultyState.isCooldownExpired(
             AIDifficultyTeamState.eCooldownIdentifier.JUMP_BLOCK_DUNK,
             _fCurrentTime ) )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.JUMP_BLOCK_DUNK,
            _fCurrentTime );
        _oTeam.AIDifficultyState.resetProbability( AIDifficultyTeamState.eProbabilityIdentifier.JUMP_BLOCK_DUNK );
    }
}

//*************************************************************************************
static void updateReboundData( this TeamEntity _oTeam, float _fCurrentTime )
{
    if ( _oTeam.AIDifficultyState.isCooldownExpired(
             AIDifficultyTeamState.eCooldownIdentifier.REBOUND,
             _fCurrentTime ) )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.REBOUND,
            _fCurrentTime );
        _oTeam.AIDifficultyState.resetProbability( AIDifficultyTeamState.eProbabilityIdentifier.REBOUND );
        // REBOUND is the only identifier that also resets an offset, which is the value
        // getOffsetBallPosition reads.
        _oTeam.AIDifficultyState.resetOffset( AIDifficultyTeamState.eOffsetIdentifier.REBOUND );
    }
}

//*************************************************************************************
static void updateInterceptPass( this TeamEntity _oTeam, float _fCurrentTime )
{
    if ( _oTeam.AIDifficultyState.isCooldownExpired(
             AIDifficultyTeamState.eCooldownIdentifier.INTERCEPT_PASS,
             _fCurrentTime ) )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.INTERCEPT_PASS,
            _fCurrentTime );
        _oTeam.AIDifficultyState.resetProbability( AIDifficultyTeamState.eProbabilityIdentifier.INTERCEPT_PASS );
    }
}

//*************************************************************************************
static void updateAlleyOop( this TeamEntity _oTeam, float _fCurrentTime )
{
    if ( _oTeam.AIDifficultyState.isCooldownExpired(
             AIDifficultyTeamState.eCooldownIdentifier.ALLEY_OOP,
             _fCurrentTime ) )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.ALLEY_OOP,
            _fCurrentTime );
        _oTeam.AIDifficultyState.resetProbability( AIDifficultyTeamState.eProbabilityIdentifier.ALLEY_OOP );
    }

    // Restarted on every call while no teammate is dunking, so the ALLEY_OOP_PASS timer only
    // advances without being restarted while some player is in a dunk.
    if ( !_oTeam.isAnyPlayerInDunk() )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.ALLEY_OOP_PASS,
            _fCurrentTime );
    }
}

//*************************************************************************************
static void updateReboundPass( this TeamEntity _oTeam, float _fCurrentTime )
{
    if ( _oTeam.AIDifficultyState.isCooldownExpired(
             AIDifficultyTeamState.eCooldownIdentifier.REBOUND_PASS,
             _fCurrentTime ) )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.REBOUND_PASS,
            _fCurrentTime );
        _oTeam.AIDifficultyState.resetProbability( AIDifficultyTeamState.eProbabilityIdentifier.REBOUND_PASS );
    }
}

//*************************************************************************************
static void updateDunk( this TeamEntity _oTeam, float _fCurrentTime )
{
    if ( _oTeam.AIDifficultyState.isCooldownExpired(
             AIDifficultyTeamState.eCooldownIdentifier.DUNK,
             _fCurrentTime ) )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.DUNK,
            _fCurrentTime );
        _oTeam.AIDifficultyState.resetProbability( AIDifficultyTeamState.eProbabilityIdentifier.DUNK );
    }
}

//*************************************************************************************
static void updateShotPass( this TeamEntity _oTeam, float _fCurrentTime )
{
    if ( _oTeam.AIDifficultyState.isCooldownExpired(
             AIDifficultyTeamState.eCooldownIdentifier.SHOT_PASS,
             _fCurrentTime ) )
    {
        _oTeam.AIDifficultyState.restartCooldown(
            AIDifficultyTeamState.eCooldownIdentifier.SHOT_PASS,
            _fCurrentTime );
        _oTeam.AIDifficultyState.resetProbability( AIDifficultyTeamState.eProbabilityIdentifier.SHOT_PASS );
    }
}

//*************************************************************************************
static void updatePartyMode( this TeamEntity _oTeam )
{
    // When no party modifier is enabled, the team gets no party-specific AI change.
    PartyModifier oModifier = SceneSingleton<PartyManager>.Instance.EnabledPartyModifier;

    if ( oModifier != null )
    {
        oModifier.updateTeamAI( _oTeam );
    }
}

}

}
