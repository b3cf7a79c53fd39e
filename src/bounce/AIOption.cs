using UnityEngine;

namespace bounce
{
    // Base class; contains basic properties and functions for any AI Option.
    public class AIOption : MonoBehaviour
    {
        [Header("AIOption")]
        [SerializeField]
        private string m_sShortName;
        [SerializeField]
        private SimpleTimer m_oRecalculateTimer;

        // btwn 0-1; base time this takes to react and think
        public float m_fBaseResponseTime;

        protected PlayerEntity m_oPlayer;
        protected float m_fOptionTimer;
        protected float m_fScoreResult, m_fRiskResult;

        /// <summary>
        /// Finds the owner player once, then reuses it on later activations.
        /// </summary>
        public virtual void activate()
        {
            if (m_oPlayer == null)
            {
                m_oPlayer = transform.GetComponentInParent<PlayerEntity>();
            }
            m_fOptionTimer = 0.0f;

            // new state, so calculate right away
            m_oRecalculateTimer.forceTime();
        }

        // Returns the score and risk
        public (float,float) updateScoreAndRisk()
        {
            m_fOptionTimer += Time.deltaTime;

            if (m_oRecalculateTimer.updateTimer())
            {
                calculateScoreAndRisk();
            }

            return (m_fScoreResult, m_fRiskResult);
        }

        // Used to recalculate score every few frames
        protected virtual void calculateScoreAndRisk() { }

        // Any behavior it needs to do every frame, such as update blackboards
        public virtual void update()
        {

        }

        public override string ToString()
        {
            return m_sShortName + " Score(" + m_fScoreResult.ToString() + "), Risk(" + m_fRiskResult.ToString() + ")\n";
        }

    }

}
