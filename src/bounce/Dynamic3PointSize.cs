/*
 * Changes the size of each side's three-point line on its own random timer while the modifier is
 * active. activate seeds both countdowns and starting indexes, so it must run before update. When
 * a countdown runs out, update picks a new size index, passes that size to the court manager for
 * that side, vibrates every player's controller and draws a fresh countdown. updateTeamAI gives
 * each team's AI the size of the side it targets, and probability queries go to the team's
 * difficulty state.
 */
using UnityEngine;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    //CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class Dynamic3PointSize : PartyModifier
    {
        public override void activate()
        {
            base.activate();
            
            for(int i = 0; i < this.m_afCurrentTimesToChange.Length; i++)
            {
                this.m_afCurrentTimesToChange[i] = RandomUtils.range(this.m_afTimeToChange);
                // Index 1 is the middle entry, NORMAL with the default array, the same slot the
                // field initializer uses.
                this.m_aiCurrentSizeIndex[i] = 1;
            }
        }

        public override void update()
        {
            base.update();

            for(int i = 0; i < this.m_afCurrentTimesToChange.Length; i++)
            {
                this.m_afCurrentTimesToChange[i] -= Time.deltaTime;
                if(this.m_afCurrentTimesToChange[i] <= 0)
                {
                    bool bRandom = (RandomUtils.value() < 0.5f);
                    // Moves one or two slots forward with equal chance and wraps around. With
                    // three sizes the new index always differs from the old one: from 1 (NORMAL),
                    // +1 gives 2 (BIG) and +2 wraps to 0 (SMALL).
                    int iNewIndex = (this.m_aiCurrentSizeIndex[i] + (bRandom ? 1 : 2)) % this.m_aeSizes.Length;
                    this.m_aiCurrentSizeIndex[i] = iNewIndex;
                    // The loop index is also the side number passed to the court manager, and
                    // getTeamTargetFieldIndex reads the same slots.
                    SceneSingleton<CourtManager>.Instance.setDynamic3PointSize(i, this.m_aeSizes[this.m_aiCurrentSizeIndex[i]]);

                    //Vibrar mando al cambiar el 3pt
                    for (int playerIndex = 0; playerIndex < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; playerIndex ++)
                    {
                        SceneSingleton<RewiredManager>.Instance.vibrate(StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[playerIndex].m_iPlayerId, eVibrate.SOFT);
                    }
                    
                    // The next change is timed from now, with a fresh draw from the
                    // m_afTimeToChange range.
                    this.m_afCurrentTimesToChange[i] = RandomUtils.range(this.m_afTimeToChange);

                }
            }
        }

        public override void updateTeamAI(TeamEntity _oTeam)
        {
            base.updateTeamAI(_oTeam);

            //Informa del tamaño actual al agente
            _oTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oDynamic3PointDifficultyState.updateSize(this.m_aeSizes[this.m_aiCurrentSizeIndex[getTeamTargetFieldIndex(_oTeam)]]);
        }
        
        public override void deactivate()
        {
            base.deactivate();
            // The local indexes are not cleared here; the next activate sets them again.
            SceneSingleton<CourtManager>.Instance.resetDynamic3PointSize();
        }

        public override float? getProbability(TeamEntity _oTeam, AIDifficultyTeamState.eProbabilityIdentifier _eProbabilityIdentifier)
        {
            return _oTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oDynamic3PointDifficultyState.getProbability(_eProbabilityIdentifier);
        }
        
        /// <summary>
        /// Maps the team's side flag to an array slot: false gives 0 and true gives 1.
        /// </summary>
        private int getTeamTargetFieldIndex(TeamEntity _oTeam)
        {
            if(!_oTeam.m_bLeftOrRightSide)//player_1
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        
        [SerializeField] private Vector2 m_afTimeToChange = new Vector2(3, 7);

        //array con la formas disponibles
        [SerializeField] private CourtManager.eSize3Pointer[] m_aeSizes = new CourtManager.eSize3Pointer[] { CourtManager.eSize3Pointer.SMALL, CourtManager.eSize3Pointer.NORMAL, CourtManager.eSize3Pointer.BIG };
        
        private float[] m_afCurrentTimesToChange = new float[2];
        //Se guarda el tiempo de cada tamaño del 3 punto para los lados derecho e izquierdo
        private int[] m_aiCurrentSizeIndex = new int[2] {1, 1};
    }
}
