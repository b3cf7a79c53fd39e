/*
 * Spawns short-lived circular bonus zones at random spots on the court, and getBonus reports the
 * bonus of a zone covering a given position. Awake builds one zone for each UI slot that InGameUI
 * reports, plus one AI attractor per zone. Each update counts down a random wait. When the wait
 * ends, it shows the first hidden zone with a random bonus, a duration tied to that bonus and full
 * size. Shown zones then shrink until their time runs out and they hide. The same pass tracks
 * whether the current ball carrier is inside each zone and tells the UI on entry and exit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class ExtraScoreZones : PartyModifier
    {
        //------------------------------------------------------------------------------------------------------------//
        // METHODS																									  //
        //------------------------------------------------------------------------------------------------------------//

        public override void Awake()
        {
            base.Awake();
            for(int i = 0; i < SceneSingleton<InGameUI>.Instance.getExtraScoreZonesCount(); i++)
            {
                // The zone list order matches the UI slot order, so a zone's list index is the
                // slot passed to every InGameUI call.
                ExtraScoreZone oZone = new();
                this.m_aoZones.Add(oZone);
                this.m_oAttractorManager.add(new Attractor_ExtraScoreZone(oZone));
            }
        }

        public override void activate()
        {
            base.activate();
            this.setupTeams(true);
            this.resetWait();
        }

        public override void update()
        {
            base.update();

            this.m_fWait -= Time.deltaTime;
            if(this.m_fWait <= 0)
            {
                // The wait restarts even when every zone is already shown, so no zone spawns until
                // a later expiry finds a hidden one.
                this.resetWait();
                int iNewIndex = this.m_aoZones.FindIndex((ExtraScoreZone oZone) => { return !oZone.m_bShown; });
                if(iNewIndex != -1)
                {
                    ExtraScoreZone oZone = this.m_aoZones[iNewIndex];
                    SignalBus.AbstractFire(new ScoringZonesEvent(true), true);
                    int iShownZonesIndex = this.m_aoZones.IndexOf(oZone);
                    oZone.m_bShown = true;
                    // Duplicate entries weight the draw. If getRandomElement picks uniformly, the
                    // defaults give +1 three times in six, +2 twice and +3 once.
                    oZone.m_iBonus = RandomUtils.getRandomElement(this.m_aiBonus);
                    // Bonus b reads m_afDuration[b - 1], so every bonus must lie between 1 and
                    // m_afDuration.Count. With the defaults, +3 lasts 1 s and +1 lasts 2 s.
                    oZone.m_fDuration = oZone.m_fTimeLeft = this.m_afDuration[oZone.m_iBonus - 1];
                    Rect rCourt = UnityUtils.expand(SceneSingleton<CourtManager>.Instance.m_rCourt, -1);
                    // The rect's x maps to world x and its y to world z, the same plane that
                    // toVector2xz uses in the distance checks.
                    oZone.m_v2Position = new Vector2(RandomUtils.range(rCourt.xMin, rCourt.xMax), RandomUtils.range(rCourt.yMin, rCourt.yMax));
                    oZone.m_fCurrentSize = this.m_fMaxSize;
                    oZone.m_bPlayerIn = false;

                    //Play sound
                    SceneSingleton<AudioManager>.Instance.playSoundUnitByName("PointsZoneSpawn", 1, false);

                    SceneSingleton<InGameUI>.Instance.showExtraScoreZone(iShownZonesIndex, oZone.m_v2Position);
                    SceneSingleton<InGameUI>.Instance.setExtraScoreZoneScale(iShownZonesIndex, this.m_fMaxSize);
                    SceneSingleton<InGameUI>.Instance.setExtraScoreZoneBonus(iShownZonesIndex, "+" + oZone.m_iBonus.ToString());
                }
            }

            for(int i = 0; i < this.m_aoZones.Count; i++)
            {
                ExtraScoreZone oZone = this.m_aoZones[i];
                if(oZone.m_bShown)
                {
                    oZone.m_fTimeLeft -= Time.deltaTime;
                    if(oZone.m_fTimeLeft <= 0)
                    {
                        SceneSingleton<InGameUI>.Instance.hideExtraScoreZone(i);
                        // m_bPlayerIn keeps its value when the zone hides; the next spawn clears
                        // it.
                        oZone.m_bShown = false;
                    }
                    else
                    {
                        // The radius shrinks in a straight line as time runs down. With the
                        // defaults of 3 and 1, a zone halfway through its duration has radius 2,
                        // and the radius nears 1 just before the zone hides.
                        oZone.m_fCurrentSize = Mathf.Lerp(this.m_fMinSize, this.m_fMaxSize, oZone.m_fTimeLeft / oZone.m_fDuration);
                        SceneSingleton<InGameUI>.Instance.setExtraScoreZoneScale(i, oZone.m_fCurrentSize);

                        bool bPlayerIn = false;
                        // With no carrier the flag becomes false, so a loose ball counts as
                        // everyone leaving the zone.
                        if(GameUtils.ms_oBall.isInHands())
                        {
                            // A point on the boundary counts as inside.
                            bPlayerIn = Utils.distance(GameUtils.ms_oBall.PlayerOwner.transform.position.toVector2xz(), oZone.m_v2Position) <= oZone.m_fCurrentSize;
                        }

                        if(bPlayerIn != oZone.m_bPlayerIn)
                        {
                            oZone.m_bPlayerIn = bPlayerIn;
                            if(bPlayerIn)
                            {
                                SceneSingleton<InGameUI>.Instance.extraScoreZonePlayerEnter(i);
                            }
                            else
                            {
                                SceneSingleton<InGameUI>.Instance.extraScoreZonePlayerExit(i);
                            }
                        }
                    }
                }
            }
        }

        public override IAttractor getBestAttractor(PlayerEntity _oPlayer)
        {
            return this.m_oAttractorManager.getBest(_oPlayer).m_oAttractor;
        }

        public override bool isForcedSprint(PlayerEntity _oPlayer)
        {
            // Sprinting is forced whenever the attractor manager offers this player any zone to
            // head for.
            return this.getBestAttractor(_oPlayer) != null;
        }

        private void resetWait()
        {
            this.m_fWait = RandomUtils.range(this.m_vWaitTime);
        }

        public override void deactivate()
        {
            base.deactivate();
            this.setupTeams(false);
            for(int i = 0; i < this.m_aoZones.Count; i++)
            {
                SceneSingleton<InGameUI>.Instance.hideExtraScoreZone(i);
            }
        }

        public override int getBonus(Vector3 _v3Position)
        {
            // Returns the bonus of the first shown zone, in list order, whose radius strictly
            // contains the point, so overlapping zones do not add up. A result of 0 means no zone
            // covers the point.
            for(int i = 0; i < this.m_aoZones.Count; i++)
            {
                ExtraScoreZone oZone = this.m_aoZones[i];
                if(oZone.m_bShown && Utils.distance(_v3Position.toVector2xz(), oZone.m_v2Position) < oZone.m_fCurrentSize)
                {
                    return oZone.m_iBonus;
                }
            }
            return 0;
        }

        protected override void setupPlayer(PlayerEntity _oPlayer, bool _bActivate)
        {
            // Set and cleared through setupTeams in activate and deactivate.
            _oPlayer.PlayerMoveBallAIRulesetAppendix = (_bActivate ? m_oAdditionalMoveBallAIRules : null);
        }

        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//

        public float m_fMaxSize = 3;
        public float m_fMinSize = 1;
        public List<float> m_afDuration = new List<float>() { 2, 1.5f, 1 };
        public Vector2 m_vWaitTime = new Vector2(0.5f, 2.5f);
        public List<int> m_aiBonus = new List<int>() { 1, 1, 1, 2, 2, 3 };

        [SerializeField] private AIRuleset m_oAdditionalMoveBallAIRules = null;

        private readonly List<ExtraScoreZone> m_aoZones = new List<ExtraScoreZone>();
        private readonly AttractorManager<Attractor_ExtraScoreZone> m_oAttractorManager = new AttractorManager<Attractor_ExtraScoreZone>();
        private float m_fWait = 0;

        /// <summary>
        /// Holds the changing state of one zone. m_fDuration keeps the full lifetime so the shrink
        /// fraction can be worked out from m_fTimeLeft.
        /// </summary>
        public class ExtraScoreZone
        {
            public bool m_bShown = false;
            public float m_fDuration = 0;
            public float m_fTimeLeft = 0;
            public int m_iBonus = 0;
            public Vector2 m_v2Position = new Vector2();
            public float m_fCurrentSize = 0;
            public bool m_bPlayerIn = false;
        }
    }
}
