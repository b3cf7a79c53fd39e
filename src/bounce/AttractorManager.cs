using System;
using System.Collections.Generic;

namespace bounce
{
    /// <summary>
    /// Holds attractors in insertion order. getAttractions relies on that order, so entries line up
    /// by index across players.
    /// </summary>
    public class AttractorManager<AttractorType> where AttractorType : class, IAttractor
    {
        private readonly List<AttractorType> m_aoAttractors = new List<AttractorType>();

        public class Attraction
        {
            public readonly AttractorType m_oAttractor;
            public readonly float m_fAttraction;
            public Attraction(AttractorType _oAttractor, float _fAttraction)
            {
                m_oAttractor = _oAttractor;
                m_fAttraction = _fAttraction;
            }
        }

        public void add(AttractorType _oAttractor)
        {
            m_aoAttractors.Add(_oAttractor);
        }

        /// <summary>
        /// Only attraction strictly above 0 counts. With none, the result holds a null attractor
        /// and 0. A tie keeps the attractor added first.
        /// </summary>
        public Attraction getBest(PlayerEntity _oPlayer)
        {
            AttractorType oBestAttractor = null;
            float fBestAttraction = 0f;
            if (m_aoAttractors != null)
                foreach (AttractorType oAttractor in m_aoAttractors)
                {
                    float fAttraction = oAttractor.getAttraction(_oPlayer);
                    if (fAttraction > fBestAttraction)
                    {
                        fBestAttraction = fAttraction;
                        oBestAttractor = oAttractor;
                    }
                }

            return new Attraction(oBestAttractor, fBestAttraction);
        }

        /// <summary>
        /// Get the possible attractions in the same order as the attractors were added.
        /// If the _oPreviousAttractor can still attract the player, it gets an infinite attraction,
        /// the others get their computed attraction.
        /// </summary>
        /// <param name="_oPlayer">Who is going to get the attraction for</param>
        /// <param name="_oPreviousAttractor">Optional, If it has already an attractor not to recompute</param>
        /// <returns></returns>
        public List<Attraction> getAttractions(PlayerEntity _oPlayer, IAttractor _oPreviousAttractor = null)
        {
            List<Attraction> aoAttractions = null;
            if (m_aoAttractors != null)
            {
                aoAttractions = new List<Attraction>(m_aoAttractors.Count);

                // A still-valid previous attractor gets infinite attraction, so it keeps winning
                // and the player does not switch stars every evaluation.
                foreach (AttractorType oAttractor in m_aoAttractors)
                    if (oAttractor == _oPreviousAttractor && oAttractor.canAttract(_oPlayer))
                        aoAttractions.Add(new Attraction(oAttractor, float.PositiveInfinity));
                    else
                        aoAttractions.Add(new Attraction(oAttractor, oAttractor.getAttraction(_oPlayer)));
            }

            return aoAttractions;
        }

        public void reset()
        {
            m_aoAttractors.Clear();
        }
    }
}
