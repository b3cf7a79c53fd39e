/*
 * Measures, for one AI team, how long the target hoop has stayed open. It uses a timer whose
 * length is a random draw from the current difficulty's m_v2MinimumOpenTime. FoldingRim calls
 * updateTargetLidOpened on every AI update while the hoop is open and calls reset while it is
 * folded. IsTargetOpenForLongEnough turns true once the timer runs out within one unbroken open
 * spell.
 */
namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//
    
    public class FoldingRimDifficultyState
	{
        //------------------------------------------------------------------------------------------------------------//
        // METHODS																									  //
        //------------------------------------------------------------------------------------------------------------//

        public void updateTargetLidOpened()
        {
            // The timer starts only when it is inactive, so repeated per-frame calls keep the
            // first draw instead of restarting the wait.
            if(!this.m_oMinimumOpenTimeTimer.isActive())
            {
                this.m_oMinimumOpenTimeTimer.start(RandomUtils.range(this.DifficultyStats.m_v2MinimumOpenTime));
            }
        }

        public void reset()
        {
            this.m_oMinimumOpenTimeTimer.deactivate();
        }

        //------------------------------------------------------------------------------------------------------------//
        // PROPERTIES																								  //
        //------------------------------------------------------------------------------------------------------------//
        //Acceder a las propiedades de la dificultad
        private FoldingRimDifficulty DifficultyStats
        {
            get => SceneSingleton<AIDifficultyManager>.Instance.m_oCurrentAIDifficulty.m_oPartyModesDifficulty.m_oFoldingRimDifficulty;
        }

        public bool IsTargetOpenForLongEnough
        {
            // A deactivated timer reads false whatever isFinished reports.
            get => (this.m_oMinimumOpenTimeTimer.isActive() && this.m_oMinimumOpenTimeTimer.isFinished());
        }

        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//
        
        private Timer m_oMinimumOpenTimeTimer = new Timer();
	}
}
