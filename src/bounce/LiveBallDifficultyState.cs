namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class LiveBallDifficultyState
    {
        //------------------------------------------------------------------------------------------------------------//
        // METHODS																									  //
        //------------------------------------------------------------------------------------------------------------//

        public void reset()
        {
            // Clearing the cached offset makes the next read of BestShootTimeOffset draw a new
            // random value.
            this.m_fBestShootTimeOffset = null;
        }

        //------------------------------------------------------------------------------------------------------------//
        // PROPERTIES																								  //
        //------------------------------------------------------------------------------------------------------------//
        //Acceder a las propiedades de la dificultad
        private LiveBallDifficulty DifficultyStats
        {
            get => SceneSingleton<AIDifficultyManager>.Instance.m_oCurrentAIDifficulty.m_oPartyModesDifficulty.m_oLiveBallDifficulty;
        }

        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//

        public float m_fShootChargeTime;
        public PlayerShoot.ShotAnim m_oShotAnim;

        /// <summary>
        /// Drawn lazily on first read from the current difficulty range, then kept until reset, so
        /// one possession uses one stable offset.
        /// </summary>
        public float BestShootTimeOffset
        {
            get
            {   
                //Si es null, igualamos el valor a un valor random. Si no, devolvemos el mismo
                return this.m_fBestShootTimeOffset ??= RandomUtils.range(DifficultyStats.m_v2MinimumRemaingTimeToShoot); 
            }
        }
        
        //acceso al valor de los porcentajes
        public HitsManager.ChargingBarPercentages ChargingBarPercentages => this.m_fChargingBarPercentages ??= new ();

        //Sacado de dificultades, si es null se iguala a un valor random
        private float? m_fBestShootTimeOffset = null;
        /// <summary>
        /// Created on first access through ChargingBarPercentages and never cleared by reset.
        /// </summary>
        private HitsManager.ChargingBarPercentages m_fChargingBarPercentages = null;
    }
}
