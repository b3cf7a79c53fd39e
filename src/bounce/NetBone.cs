using UnityEngine;

namespace bounce
{
    /// <summary>
    /// One bone of the net, displaced from its initial world position by the GoalNet's impacts.
    /// </summary>
    public class NetBone : MonoBehaviour
    {
        [HideInInspector]
        private GoalNet m_oGoalNet;

        //Elasticity of this bone.
        public float m_fElasticity;

        //Velocity of the bone at its current state.
        public Vector3 m_vVelocity;

        //Initial bone position in world space.
        private Vector3 m_vInitialPosition;

        //Previous bone position.
        [HideInInspector]
        public Vector3 m_vPreviousPosition;

        //Max distance the bone can return based on its elasticity.
        private float m_fMaxDistance;

        /// <summary>
        /// Initializes the bone with its default values, call every time the GoalNet is restarted.
        /// </summary>
        /// <param name="_fMaxDistance">Max distance the bolt can return based on its elasticity</param>
        /// <param name="_fElasticity">Elasticity of this bone</param>
        /// <param name="_oGoalNet">Reference to the GoalNet</param>
        public void initialize(float _fMaxDistance, float _fElasticity, GoalNet _oGoalNet)
        {
            //We record the world position of each bone since it will be manipulated to emulate physics.
            m_vInitialPosition = transform.position;
            m_fElasticity = _fElasticity;

            // For example, a max distance of 2 with elasticity 0.5 gives 1.
            m_fMaxDistance = m_fElasticity * _fMaxDistance;
            // updateImpacts reads this reference, so initialize must run first.
            m_oGoalNet = _oGoalNet;
        }

        /// <summary>
        /// Moves the bone according to the impacts registered on the GoalNet.
        /// </summary>
        public void updateImpacts()
        {
            // Rebuilt from zero each call and applied to the initial position, so impacts never
            // build up across frames.
            var displacement = Vector3.zero;

            for (var i = 0; i < m_oGoalNet.m_aoImpacts.Count; i++)
            {
                // Each impact is weighted by distance, normalised by m_fImpactDistance. It is also
                // weighted by the time since its wave reached this bone, normalised by
                // m_fImpactTime. A timer of 0.3, distance 1 and speed 5 give 0.1 s.
                var impact = m_oGoalNet.m_aoImpacts[i];

                //Calculate distance between point of impact and goalnet's bone
                var distance = Utils.distance(m_vInitialPosition, impact.m_vPoint);

                //Sample the distance-displacement curve and calculate displacement amount.
                var distanceMultiplier =
                    m_oGoalNet.m_oDistanceNToDisplacementMultiplier.Evaluate(distance / m_oGoalNet.m_fImpactDistance);

                //Calculate propagation time based on distance between impact and bone.
                var t2 = impact.m_fTimer - distance / m_oGoalNet.m_fImpactPropagationSpeed;

                //Sample time-displacement curve and calculate displacement multiplier.
                var timeMultiplier =
                    m_oGoalNet.m_oTimeNToDisplacementMultiplier.Evaluate(t2 / m_oGoalNet.m_fImpactTime);

                //Displace the vertex using all the multipliers and direction.
                displacement += impact.m_vTranslation * (distanceMultiplier * timeMultiplier);
            }

            //Update the position of the NetBone by translating it. Add the displacement to the initial Position.
            //Elasticity is a value from 0 to 1.
            transform.position = m_vInitialPosition + displacement * m_fElasticity;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(transform.position, 0.2f);
        }
    }

}
