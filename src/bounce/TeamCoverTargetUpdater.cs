/*
 * Reassigns which opposing player each defender covers, but only when the cover timer allows it
 * and the team does not have possession. Rivals in a shooting state are left out. Only defenders
 * already covering or stealing, whose current rival is not shooting, and human players who can be
 * interrupted take part. A matrix of squared xz distances is built once. The priority rival (a
 * receiver over a ball holder) goes to the closest defender, and then the remaining defenders, in
 * array order, each take their nearest rival that is still free.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace bounce
{

public static class TeamCoverTargetUpdater
{
    /// <summary>
    /// Higher values win. DEFAULT is only the starting state, meaning no priority rival has been
    /// seen yet.
    /// </summary>
    enum eTargetPriority
    {
        DEFAULT = 0,
        BALL_OWNER = 1,
        RECEIVER = 2,
    }

    /// <summary>
    /// Multiplies the squared distance to a defender's current rival, so switching needs a clearly
    /// closer alternative. For example, a current rival 4 away scores 8, so another rival at 3 (9)
    /// loses but one at 2.8 (7.84) wins.
    /// </summary>
    const float m_fMinimumChangeTargetDistancePercentage = 0.5f;

    public static void updateCovers( this TeamEntity _oTeam, float _fDeltaTime )
    {
        // Skips the whole update when the cover timer is not yet due, and also whenever this team
        // has possession.
        if ( !_oTeam.AIDifficultyState.isTimeToUpdateCovers() ||
             StateMachineSingleton<GameplayManager>.Instance.TeamPossession == _oTeam )
        {
            return;
        }

        PlayerEntity[] aoRivals = _oTeam.getRivalTeam().m_aoPlayers;
        int iRivalCount = 0;
        // These arrays are sized for every player but filled from the front. The counters, not
        // Length, bound every later loop.
        var aoAvailableRivals = new PlayerEntity[aoRivals.Length];
        foreach ( PlayerEntity oRival in aoRivals )
        {
            if ( !oRival.isInShoot() )
            {
                aoAvailableRivals[iRivalCount++] = oRival;
            }
        }

        PlayerEntity[] aoPlayers = _oTeam.m_aoPlayers;
        int iPlayerCount = 0;
        PlayerEntity[] aoAvailablePlayers = new PlayerEntity[aoPlayers.Length];
        foreach ( PlayerEntity oPlayer in aoPlayers )
        {
            PlayerEntity oCurrentRival = oPlayer.GetTargetRival();
            // Human players qualify whenever they are not in an uninterruptable state, regardless
            // of what their current rival is doing.
            if ( ((oPlayer.isInCover() || oPlayer.isInSteal()) &&
                  (oCurrentRival == null || !oCurrentRival.isInShoot())) ||
                 (oPlayer.isHuman() && !oPlayer.IsInUninterruptableState()) )
            {
                aoAvailablePlayers[iPlayerCount++] = oPlayer;
            }
        }

        var afSquareDistances = new float[iPlayerCount, iRivalCount];
        for ( int iPlayer = 0; iPlayer < iPlayerCount; ++iPlayer )
        {
            PlayerEntity oPlayer = aoAvailablePlayers[iPlayer];

            for ( int iRival = 0; iRival < iRivalCount; ++iRival )
            {
                PlayerEntity oRival = aoAvailableRivals[iRival];
                afSquareDistances[iPlayer, iRival] = oPlayer.getSqrDistanceToCoverPoint( oRival, _fDeltaTime );
            }
        }

        var abAssignedRivals = new bool[iRivalCount];
        int? iChosenPlayerIndex = null;

        // The priority rival is handled first so that no defender earlier in the greedy pass can
        // claim it.
        int? oPriorityTargetIndex = getPrioritizedRivalIndex( aoAvailableRivals, iRivalCount );
        if ( oPriorityTargetIndex.HasValue )
        {
            int iRivalIndex = oPriorityTargetIndex.Value;

            // The strict less-than keeps the earliest defender when distances tie. With no
            // available defenders, iChosenPlayerIndex stays null and no one is assigned.
            float fClosestDistance = Single.PositiveInfinity;
            for ( int iAvailablePlayer = 0; iAvailablePlayer < iPlayerCount; ++iAvailablePlayer )
            {
                float fDistance = afSquareDistances[iAvailablePlayer, iRivalIndex];
                if ( fDistance < fClosestDistance )
                {
                    fClosestDistance = fDistance;
                    iChosenPlayerIndex = iAvailablePlayer;
                }
            }

            if ( iChosenPlayerIndex.HasValue )
            {
                int iCurrentPlayerIndex = iChosenPlayerIndex.Value;

                abAssignedRivals[iRivalIndex] = true;

                var oPlayer = aoAvailablePlayers[iCurrentPlayerIndex];
                var oRival = aoAvailableRivals[iRivalIndex];
                oPlayer.SetTargetRival( oRival );
            }
        }

        for ( int iCurrentPlayerIndex = 0; iCurrentPlayerIndex < iPlayerCount; ++iCurrentPlayerIndex )
        {
            // Skips the defender already given the priority rival. When no one was chosen, this
            // nullable comparison is false for every index.
            if ( iChosenPlayerIndex == iCurrentPlayerIndex )
            {
                continue;
            }

            PlayerEntity oCurrentPlayer = aoAvailablePlayers[iCurrentPlayerIndex];

            int? oClosestRivalIndex = null;
            float fClosestDistance = Single.PositiveInfinity;
            for ( int iCurrentRivalIndex = 0; iCurrentRivalIndex < iRivalCount; ++iCurrentRivalIndex )
            {
                // Greedy assignment, not a global optimum: defenders earlier in the array get
                // first pick among unassigned rivals.
                if ( abAssignedRivals[iCurrentRivalIndex] )
                {
                    continue;
                }

                float fDistance = afSquareDistances[iCurrentPlayerIndex, iCurrentRivalIndex];
                if ( fDistance < fClosestDistance )
                {
                    fClosestDistance = fDistance;
                    oClosestRivalIndex = iCurrentRivalIndex;
                }
            }

            // When there are more defenders than free rivals, the extra defenders keep their
            // previous target untouched.
            if ( !oClosestRivalIndex.HasValue )
            {
                continue;
            }

            int iClosestRivalIndex = oClosestRivalIndex.Value;
            abAssignedRivals[iClosestRivalIndex] = true;

            oCurrentPlayer.SetTargetRival( aoAvailableRivals[iClosestRivalIndex] );
        }
    }

    static int? getPrioritizedRivalIndex( PlayerEntity[] _aoAvailableRivals, int _iAvailableRivalsCount )
    {
        int? oRivalIndex = null;

        eTargetPriority ePriority = eTargetPriority.DEFAULT;
        for ( int iRivalIndex = 0; iRivalIndex < _iAvailableRivalsCount; ++iRivalIndex )
        {
            PlayerEntity oRival = _aoAvailableRivals[iRivalIndex];

            // A receiving rival always takes priority, and a later receiver replaces an earlier
            // one. A ball holder is taken only while no receiver has been seen, and the last such
            // holder wins.
            if ( oRival.isReceiving() || oRival.m_bReceiving )
            {
                ePriority = eTargetPriority.RECEIVER;
                oRivalIndex = iRivalIndex;
            }
            else if ( ePriority < eTargetPriority.RECEIVER &&
                      oRival.hasTheBall() )
            {
                ePriority = eTargetPriority.BALL_OWNER;
                oRivalIndex = iRivalIndex;
            }
        }

        return oRivalIndex;
    }

    static float getSqrDistanceToCoverPoint( this PlayerEntity _oPlayer, PlayerEntity _oRival, float _fDeltaTime )
    {
        // The distance is measured to the rival's own xz position, and the halving applies only
        // when this rival is already the defender's target.
        Vector2 v2RivalPosition = _oRival.m_vPosXZ;

        bool bIsCurrentCoveringTarget = _oPlayer.GetTargetRival() == _oRival;

        float fSquareDistance = Utils.sqrDistance( _oPlayer.m_vPosXZ, v2RivalPosition );
        float fSquareDistanceFactor = bIsCurrentCoveringTarget ? m_fMinimumChangeTargetDistancePercentage : 1f;

        return fSquareDistance * fSquareDistanceFactor;
    }
}

}
