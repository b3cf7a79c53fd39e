/*
 * Folds and unfolds a lid over each of the two hoops on separate random timers. activate opens
 * both hoops and plays each one's lid-deactivate events. When a hoop's countdown ends, update
 * toggles it, fires a RimChangeEvent with the new state, plays the matching lid events, vibrates
 * every player's controller and draws the next countdown from the folded or unfolded range.
 * updateTeamAI drives the team's folding rim difficulty state, and deactivate resets the flags and
 * plays the lid-disable events.
 */
using UnityEngine;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    //CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class FoldingRim : PartyModifier
    {
        public override void activate()
        {
            base.activate();
            this.setupTeams(true);
            for(int i = 0; i < this.m_abFolded.Length; i++)
            {
                this.m_abFolded[i] = false;
                // Every hoop starts open, so its first countdown comes from the unfolded range.
                this.m_afTimeToChange[i] = RandomUtils.range(this.m_vMinMaxTimeUnfolded);

				FENVERIXUtils.playEvents(SceneSingleton<CourtManager>.Instance.m_aoLidDeactivate[i]);
            }
        }

        public override void update()
        {
            base.update();

            for(int i = 0; i < this.m_abFolded.Length; i++)
            {
                this.m_afTimeToChange[i] -= Time.deltaTime;
                if(this.m_afTimeToChange[i] <= 0)
                {
                    this.m_abFolded[i] = !this.m_abFolded[i];
                    if(this.m_abFolded[i])
                    {
                        // The event carries only the new folded state, not which hoop changed.
                        SignalBus.AbstractFire(new RimChangeEvent(true), true);
						FENVERIXUtils.playEvents(SceneSingleton<CourtManager>.Instance.m_aoLidActivate[i]);
                    }
                    else
                    {
                        SignalBus.AbstractFire(new RimChangeEvent(false), true);
						FENVERIXUtils.playEvents(SceneSingleton<CourtManager>.Instance.m_aoLidDeactivate[i]);
                    }

                    //Vibrar mando al plegar/desplegar
                    for (int playerIndex = 0; playerIndex < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; playerIndex ++)
                    {
                        SceneSingleton<RewiredManager>.Instance.vibrate(StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[playerIndex].m_iPlayerId, eVibrate.SOFT);
                    }
                    
                    // The next wait depends on the state just entered: by default 2 to 5 s when
                    // folded and 5 to 10 s when open.
                    this.m_afTimeToChange[i] = this.m_abFolded[i] ? RandomUtils.range(this.m_vMinMaxTimeFolded) : RandomUtils.range(this.m_vMinMaxTimeUnfolded);
                }
            }
        }

        public override void updateTeamAI(TeamEntity _oTeam)
        {
            base.updateTeamAI(_oTeam);

            // The team's side flag is passed straight in as _bRightHoop. While that hoop is folded
            // the open-time timer is cleared, and while it is open the timer is started if it is
            // not already running.
            if(this.isFolded(_oTeam.m_bLeftOrRightSide))
            {
                //* Aro STAFF */
                _oTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oFoldingRimDifficultyState.reset();
            }
            else
            {
                //* Aro OPEN */
                _oTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oFoldingRimDifficultyState.updateTargetLidOpened();
            }
        }

        public override void deactivate()
        {
            base.deactivate();
            this.setupTeams(false);
            for(int i = 0; i < this.m_abFolded.Length; i++)
            {
                this.m_abFolded[i] = false;
                FENVERIXUtils.playEvents(SceneSingleton<CourtManager>.Instance.m_aoLidDisable[i]);
            }
        }

        public bool isFolded(bool _bRightHoop)
        {
            // true reads slot 1 and false reads slot 0, the same slots used for the lid event
            // arrays.
            return this.m_abFolded[(_bRightHoop ? 1 : 0)];
        }

        protected override void setupPlayer(PlayerEntity _oPlayer, bool _bActivate)
        {
            // Both AI additions are set on activate and set back to null on deactivate through
            // setupTeams.
            _oPlayer.PlayerMoveWithoutBallAIRulesetAppendix = (_bActivate ? m_oAdditionalMoveWithoutBallAIRules : null);
            _oPlayer.PlayerMoveBallAIRulesetAppendix = (_bActivate ? m_oAdditionalMoveBallAIRules : null);
        }

        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//

        [SerializeField] private Vector2 m_vMinMaxTimeFolded = new Vector2(2, 5);
        [SerializeField] private Vector2 m_vMinMaxTimeUnfolded = new Vector2(5, 10);
        [SerializeField] private AIRuleset m_oAdditionalMoveWithoutBallAIRules = null;
        [SerializeField] private AIRuleset m_oAdditionalMoveBallAIRules = null;
        
        private bool[] m_abFolded = new bool[2];
        private float[] m_afTimeToChange = new float[2];
    }
}
