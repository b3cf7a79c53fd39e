/*
 * Turns the ball into a timed charge that goes off in the carrier's hands. update checks the
 * ball's owner every frame. With no owner it resets. With a new owner it resets to that player and
 * draws a fresh hold limit and warning time. With the same owner it adds to the held time. Passing
 * the warning time calls shockPrepare once. Passing the limit stuns the holder, drops possession,
 * throws the ball loose and calls shockActivate. activate must set the ball reference before
 * reset, because reset calls setNormal on it.
 */
using UnityEngine;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class ElectroBall : PartyModifier
    {
        //------------------------------------------------------------------------------------------------------------//
        // METHODS																									  //
        //------------------------------------------------------------------------------------------------------------//

        public override void activate()
        {
            base.activate();
            this.setupTeams(true);
            this.m_oBall = GameUtils.ms_oBall;
            this.reset();
        }

        public override void update()
        {
            base.update();

            //if nobody owns the ball, reset reference for future ownr
            if (this.m_oBall.PlayerOwner == null)
            {
                this.reset();
            }
            else if (this.m_oBall.PlayerOwner == this.m_oOwner)
            {
                //if owner, increase time to launch pass and grant points if shot
                this.m_fTimeHeld += UnityEngine.Time.deltaTime;
                // The explosion check comes first, so a frame that crosses both thresholds
                // explodes without first raising the warning.
                if (this.m_fTimeHeld > this.m_fMaxTime)
                {
                    // The stun only breaks actions with interrupt priority 10 or lower, but the
                    // holder loses the ball in every case.
                    if(this.m_oOwner.getActiveAction().m_iInterruptPriority <= 10)
                    {
                        this.m_oOwner.m_oPlayerStunned.setupStunnedIndex(m_oOwner.m_vVelocity, 2);
                    }

                    SceneSingleton<RewiredManager>.Instance.vibrate(this.m_oOwner.m_iPlayerId, eVibrate.STRONG);
                    StateMachineSingleton<GameplayManager>.Instance.setPossession(null);
                    // The ball is thrown toward a point 1.5 units in front of the holder before it
                    // is marked free.
                    GameUtils.shotTime(this.m_oBall, this.m_oOwner, this.m_oBall.transform.position + this.m_oOwner.getForward() * 1.5f, 0.3f);
                    this.m_oBall.BallState = eBallState.Free;
                    this.m_oBall.shockActivate();
                }
                else if(this.m_fTimeHeld > this.m_fWarningTime && !m_bWarning)
                {
                    this.m_bWarning = true;
                    this.m_oBall.shockPrepare();
                }
            }
            else //if new owner, reset and restart time to launch ball
            {
                // This branch runs on the first frame anyone holds the ball after a reset, because
                // m_oOwner is null then, so m_fMaxTime is always drawn before time starts adding
                // up.
                this.reset(this.m_oBall.PlayerOwner);
                this.m_fMaxTime = RandomUtils.range(this.m_vMaxTime);
                // The warning lead is subtracted from the limit. A limit of 3.2 s and a lead of 2
                // s raise the warning after 1.2 s of holding.
                this.m_fWarningTime = this.m_fMaxTime - RandomUtils.range(this.m_vWarningTime);
            }
        }

        public override void updateTeamAI(TeamEntity _oTeam)
        {
            base.updateTeamAI(_oTeam);

            //* Si otro equipo tiene la posesión de la pelota o la pelota está libre, que la cagues */
            if(StateMachineSingleton<GameplayManager>.Instance.TeamPossession != _oTeam || this.m_oBall.BallState != eBallState.InHands)
            {
                // The team's electro ball difficulty state is cleared unless this team has
                // possession and the ball is in hands.
                _oTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oElectroBallDifficultyState.reset();
            }
        }

        public override void deactivate()
        {
            base.deactivate();
            this.setupTeams(false);
            this.reset();
            this.m_oBall.setStandardBall();
        }

        private void reset(PlayerEntity _oOwner = null)
        {
            this.m_oOwner = _oOwner;
            this.m_fTimeHeld = 0;
            this.m_bWarning = false;
            this.m_oBall.setNormal();
        }

        protected override void setupPlayer(PlayerEntity _oPlayer, bool _bActivate)
        {
            // Called through setupTeams, which adds the extra move-with-ball rules on activate and
            // clears them on deactivate.
            _oPlayer.PlayerMoveBallAIRulesetAppendix = (_bActivate ? m_oAdditionalMoveBallAIRules : null);
        }

        //------------------------------------------------------------------------------------------------------------//
        // PROPERTIES																								  //
        //------------------------------------------------------------------------------------------------------------//

        public float? RemainigTimeToExplode
        {
            // Null until the warning fires, then the seconds left. For example, a limit of 3.2
            // with 2.0 held gives 1.2.
            get => (this.m_bWarning ? this.m_fMaxTime - this.m_fTimeHeld : null);
        }

        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//

        [SerializeField] private Vector2 m_vMaxTime = new Vector2(3, 3.5f);
        [SerializeField] private Vector2 m_vWarningTime = new Vector2(1.5f, 2.5f);
        [SerializeField] private AIRuleset m_oAdditionalMoveBallAIRules = null;

        private float m_fMaxTime;
        private float m_fWarningTime;
        private BallEntity m_oBall = null;
        private PlayerEntity m_oOwner = null;
        private float m_fTimeHeld = 0;
        private bool m_bWarning = false;
    }
}
