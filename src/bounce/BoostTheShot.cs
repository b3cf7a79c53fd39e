/*
 * Party modifier that spawns boost stars at random spots on the court and lets teams collect them
 * for bonus points. Each update does four things: it clears boosts after a score, spawns a star
 * when the random wait ends, decays each team's boost by one step per m_fBoostTime, and gives a
 * star to its nearest player once that player is within the pickup radius. calculatePoints adds
 * the team's boost, capped at +3, to a scored basket. AI players without the ball get an appended
 * ruleset and steer toward stars through cached attractors, one per star, which are recomputed on
 * a timer or when a star appears or disappears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class BoostTheShot : PartyModifier
    {
        [SerializeField]
        private float m_fAttractorUpdateTime;

        [SerializeField]
        private AttractorSettings_BoostTheShot m_oAttractorSettings;

        [SerializeField]
        private AIRuleset m_oAdditionalMoveWithoutBallAIRules;

        private float m_fWaitTime;
        /// <summary>
        /// Set by scored and handled at the start of the next update, which zeroes both teams'
        /// boosts and hides their UI.
        /// </summary>
        private bool m_bScored;
        private Timer m_oTimerToUpdateAttractors;
        private AttractorsCache_BoostTheShot m_oAttractorsCache;
        /// <summary>
        /// Forces getBestAttractor to rebuild its cache before the timer ends; it is set whenever a
        /// star appears or is taken.
        /// </summary>
        private bool m_bAttractorsMustBeRecomputed;

        public Vector2 m_vWaitTime = new Vector2(1, 2);

        public int m_iMaxBoost = 3;
        public float m_fBoostTime = 1;

        private List<BoostStar> m_aoStars = new List<BoostStar>();
        /// <summary>
        /// Indexed by m_iTeamIndex and sized for two teams.
        /// </summary>
        private int[] m_aiBoosts = new int[2];
        /// <summary>
        /// The time of each team's last pickup; each decay step moves it forward by m_fBoostTime.
        /// </summary>
        private float[] m_afLastPickedTime = new float[2];

        public override void Awake()
        {
            base.Awake();

            // One star and one attractor are created per UI star slot, so star index i matches the
            // UI index used by showStar and hideStar.
            for (int i = 0; i < SceneSingleton<InGameUI>.Instance.getBoostStarCount(); ++i)
            {
                BoostStar oStar = new BoostStar();
                m_aoStars.Add(oStar);
                m_oAttractorManager.add(new Attractor_BoostTheShot(oStar, m_oAttractorSettings));
            }
        }

        public override void activate()
        {
            base.activate();
            setupTeams(true);

            resetWait();

            Array.Fill(m_aiBoosts, 0);
            Array.Fill(m_afLastPickedTime, float.MinValue);
        }

        public override void update()
        {
            base.update();

            if (m_bScored)
            {
                m_bScored = false;

                for (int i = 0; i < m_aiBoosts.Length; ++i)
                {
                    m_aiBoosts[i] = 0;
                    SceneSingleton<InGameUI>.Instance.showBoost(i, false);
                }
            }

            m_fWaitTime -= Time.deltaTime;

            if (m_fWaitTime <= 0)
            {
                // The wait is re-rolled every time it runs out, even when all stars are already
                // visible and none can spawn.
                resetWait();

                BoostStar oFreeStar = m_aoStars.Find(oStar => !oStar.m_bVisible);
                if (oFreeStar != null)
                {
                    oFreeStar.m_bVisible = true;
                    m_bAttractorsMustBeRecomputed = true;

                    Rect rCourt = UnityUtils.expand(SceneSingleton<CourtManager>.Instance.m_rCourt, -1);
                    oFreeStar.m_v2Position = new Vector2(RandomUtils.range(rCourt.xMin, rCourt.xMax), RandomUtils.range(rCourt.yMin, rCourt.yMax));

                    SceneSingleton<AudioManager>.Instance.playSoundUnitByName("StarSpawn", 1.0f);
                    SceneSingleton<InGameUI>.Instance.showStar(m_aoStars.IndexOf(oFreeStar), oFreeStar.m_v2Position);
                }
            }

            for (int i = 0; i < m_aiBoosts.Length; ++i)
            {
                if (m_aiBoosts[i] > 0)
                {
                    // Each decay step lowers the count by one and moves the reference time forward
                    // by m_fBoostTime instead of to now. With m_fBoostTime 1, a boost of 3 picked
                    // up at t = 10 drops to 2 just after 11, to 1 after 12 and to 0 after 13. At
                    // most one step happens per frame.
                    if (Time.time - m_afLastPickedTime[i] > m_fBoostTime)
                    {
                        m_aiBoosts[i]--;
                        m_afLastPickedTime[i] += m_fBoostTime;
                        if (m_aiBoosts[i] <= 0)
                        {
                            SceneSingleton<InGameUI>.Instance.showBoost(i, false);
                        }
                        else
                        {
                            SceneSingleton<InGameUI>.Instance.setBoostBonus(i, getBoost(m_aiBoosts[i]));
                            // The scale shows the fraction of the current step still left: 0.25 s
                            // into a 1 s step gives 0.75.
                            SceneSingleton<InGameUI>.Instance.setBoostScale(i, 1 - (Time.time - m_afLastPickedTime[i]) / m_fBoostTime);
                        }
                    }
                    else
                    {
                        SceneSingleton<InGameUI>.Instance.setBoostScale(i, 1 - (Time.time - m_afLastPickedTime[i]) / m_fBoostTime);
                    }
                }
            }

            for (int i = 0; i < m_aoStars.Count; ++i)
            {
                BoostStar oStar = m_aoStars[i];

                if (oStar.m_bVisible)
                {
                    // Only the single nearest player to each star is tested, and players of any
                    // control type count.
                    PlayerEntity oPlayer = StateMachineSingleton<GameplayManager>.Instance.getNearestPlayerToPosition(Utils.toVector3xz(oStar.m_v2Position), ControlledBy.Any);

                    if (Utils.distance(GameUtils.posXZ(oPlayer), oStar.m_v2Position) < BoostStar.RADIUS)
                    {
                        SceneSingleton<InGameUI>.Instance.hideStar(i);
                        SceneSingleton<AudioManager>.Instance.playSoundUnitByName("StarPickUp", 1.0f);
                        oStar.m_bVisible = false;
                        m_bAttractorsMustBeRecomputed = true;

                        int iTeamIndex = oPlayer.m_oMyTeam.m_iTeamIndex;
                        // A repeated pickup adds one, up to m_iMaxBoost, and restarts that team's
                        // decay from the current time.
                        m_aiBoosts[iTeamIndex] = Mathf.Min(m_iMaxBoost, m_aiBoosts[iTeamIndex] + 1);
                        m_afLastPickedTime[iTeamIndex] = Time.time;

                        SceneSingleton<RewiredManager>.Instance.vibrate(oPlayer.m_iPlayerId, eVibrate.SOFT);

                        SceneSingleton<InGameUI>.Instance.showBoost(iTeamIndex, true);
                        SceneSingleton<InGameUI>.Instance.setBoostBonus(iTeamIndex, getBoost(m_aiBoosts[iTeamIndex]));
                        // The priority event fires only when the count is above 2, that is at 3 or
                        // more.
                        if (m_aiBoosts[iTeamIndex] > 2) SignalBus.AbstractFire(new BoostShootEvent() { IsPriorityEvent = true });
                        SceneSingleton<InGameUI>.Instance.setBoostScale(iTeamIndex, 1);
                    }
                }
            }
        }

        /// <summary>
        /// This is the label text: counts above 2 show as "+3", matching calculatePoints, and a
        /// count of 1 shows as "+1".
        /// </summary>
        private string getBoost(int _iValue)
        {
            if (_iValue > 2) return "+3";
            return "+" + _iValue.ToString();
        }

        public override void deactivate()
        {
            base.deactivate();
            setupTeams(false);

            for (int i = 0; i < m_aiBoosts.Length; ++i)
            {
                m_aiBoosts[i] = 0;
                SceneSingleton<InGameUI>.Instance.showBoost(i, false);
            }

            foreach (BoostStar oStar in m_aoStars)
            {
                oStar.m_bVisible = false;
            }
            // Every star is now hidden, so the attractor cache is rebuilt on its next use.
            m_bAttractorsMustBeRecomputed = true;

            SceneSingleton<InGameUI>.Instance.hideStars();
        }

        private readonly AttractorManager<Attractor_BoostTheShot> m_oAttractorManager = new AttractorManager<Attractor_BoostTheShot>();
        /// <summary>
        /// The cache is built lazily on the first call, which also starts its timer. After that it
        /// is recomputed when flagged or when the timer is inactive or finished. The flag is
        /// cleared after either path, so one recompute serves every caller until the next star
        /// change. The result is looked up by team index and index within the team.
        /// </summary>
        public override IAttractor getBestAttractor(PlayerEntity _oPlayer)
        {
            if (m_oAttractorsCache == null)
            {
                m_oAttractorsCache = new AttractorsCache_BoostTheShot(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams, m_oAttractorManager);
                m_oTimerToUpdateAttractors.start(m_fAttractorUpdateTime);
            }
            else if (m_bAttractorsMustBeRecomputed || !m_oTimerToUpdateAttractors.isActive() || m_oTimerToUpdateAttractors.isFinished())
            {
                m_oAttractorsCache.computeBestAttractors();
                m_oTimerToUpdateAttractors.start(m_fAttractorUpdateTime);
            }

            m_bAttractorsMustBeRecomputed = false;

            return m_oAttractorsCache[_oPlayer.m_oMyTeam.m_iTeamIndex, _oPlayer.m_iIndexInTeam];
        }

        /// <summary>
        /// Sprinting is forced whenever getBestAttractor returns an attractor for this player.
        /// </summary>
        public override bool isForcedSprint(PlayerEntity _oPlayer)
        {
            return getBestAttractor(_oPlayer) != null;
        }

        private void resetWait()
        {
            m_fWaitTime = RandomUtils.range(m_vWaitTime);
        }

        public override int calculatePoints(int _iPoints, PlayerEntity _oPlayer)
        {
            int iBonus = m_aiBoosts[_oPlayer.m_oMyTeam.m_iTeamIndex];
            // Bonuses above 2 are capped at +3; with 2 boosts a 2-point basket is worth 4.
            if (iBonus > 2) return _iPoints + 3;
            return _iPoints + iBonus;
        }

        /// <summary>
        /// This only sets a flag; boosts are cleared on the next update, so points calculated
        /// before then still include the boost.
        /// </summary>
        public override void scored(PlayerEntity _oPlayer)
        {
            m_bScored = true;
        }

        protected override void setupPlayer(PlayerEntity _oPlayer, bool _bActivate)
        {
            _oPlayer.PlayerMoveWithoutBallAIRulesetAppendix = _bActivate ? m_oAdditionalMoveWithoutBallAIRules : null;
        }

        public class BoostStar
        {
            /// <summary>
            /// The pickup distance between the nearest player's XZ position and the star.
            /// </summary>
            public const float RADIUS = 1.5f;

            public bool m_bVisible;
            public Vector2 m_v2Position;
        }
    }
}
