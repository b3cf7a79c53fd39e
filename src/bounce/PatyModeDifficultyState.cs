/*
 * Holds one team's AI state for every party mode and answers probability queries by asking
 * whichever party modifier is enabled. The team is fixed when the object is built and is passed
 * along with each query, so a modifier can answer per team. reset clears all five mode states at
 * once.
 */
using UnityEngine;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class PatyModeDifficultyState
    {
        public PatyModeDifficultyState(TeamEntity _oTeam)
        {
            this.m_oTeam = _oTeam;
        }

        //Obtiene la probavilidad de cada dificultad
        public float? getProbability(AIDifficultyTeamState.eProbabilityIdentifier _eProbabilityIdentifier)
        {
            // Returns null when no modifier is enabled, and the modifier's own answer is nullable
            // too, so callers must handle a missing value either way.
            PartyModifier oModifier = SceneSingleton<PartyManager>.Instance.EnabledPartyModifier;
            if(oModifier != null)
            {
                return oModifier.getProbability(this.m_oTeam, _eProbabilityIdentifier);
            }

            return null;
        }

        public void reset()
        {
            // Each mode state keeps its own cached draws or timers, such as the folding rim
            // open-time timer, and these calls clear them together.
            this.m_oBoomBallDifficultyState.reset();
            this.m_oLiveBallDifficultyState.reset();
            this.m_oElectroBallDifficultyState.reset();
            this.m_oFoldingRimDifficultyState.reset();
            this.m_oDynamic3PointDifficultyState.reset();
        }
        
        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//
        
        private readonly TeamEntity m_oTeam;
        
        /// <summary>
        /// The states are created once with this object and never replaced; modifiers reach them
        /// through the team's AIDifficultyState.
        /// </summary>
        public readonly BoomBallDifficultyState m_oBoomBallDifficultyState = new BoomBallDifficultyState();
        public readonly LiveBallDifficultyState m_oLiveBallDifficultyState = new LiveBallDifficultyState();
        public readonly ElectroBallDifficultyState m_oElectroBallDifficultyState = new ElectroBallDifficultyState();
        public readonly FoldingRimDifficultyState m_oFoldingRimDifficultyState = new FoldingRimDifficultyState();
        public readonly Dynamic3PointSizeDifficultyState m_oDynamic3PointDifficultyState = new Dynamic3PointSizeDifficultyState();
    }
}
