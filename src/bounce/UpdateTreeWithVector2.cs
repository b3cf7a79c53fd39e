/*
 * Picks one child from a grid of magnitude bands and angle sectors based on a 2D vector and plays
 * that child's events whenever the choice changes. The vector is read every update, or once at
 * activation when m_bKeepInitialDirection is set; vectors shorter than the threshold select
 * m_oUnderThreshold when it is assigned.
 */
using UnityEngine;

namespace bounce
{
    public class UpdateTreeWithVector2 : PlayerBehavior
    {
        public bool m_bKeepInitialDirection;
        public FENVERIXVector2 m_vAmount;
        [HideInInspector]
        public Vector2 m_vAmountToUse;

        public FENVERIXFloat m_fMagnitudeThreshold;
        private float m_fSqrThreshold;
        public Transform m_oUnderThreshold;

        public float[] m_afMagnitudes;
        public float[] m_afAngles;

        public Transform[] m_aoChilds1;
        public Transform[] m_aoChilds2;
        public Transform[] m_aoChilds3;

        public Transform m_oCurrentChild;

        override protected void initialize()
        {
            base.initialize();

            m_vAmount.initialize();
            // Stored squared so update can compare against sqrMagnitude without a square root.
            m_fSqrThreshold = m_fMagnitudeThreshold.get() * m_fMagnitudeThreshold.get();
        }

        public override void activate()
        {
            base.activate();

            // With the current child cleared, the next update replays events for whatever child it
            // picks, even the previous one.
            m_oCurrentChild = null;
            if (m_oUnderThreshold != null)
            {
                FENVERIXUtils.playEvents(m_oUnderThreshold.gameObject, false);
            }

            if (m_bKeepInitialDirection)
            {
                m_vAmountToUse = m_vAmount.get();
            }
        }

        override public void update()
        {
            base.update();

            if (!m_bKeepInitialDirection)
            {
                m_vAmountToUse = m_vAmount.get();
            }

            Transform newChild;

            if (m_oUnderThreshold != null && m_vAmountToUse.sqrMagnitude < m_fSqrThreshold)
            {
                newChild = m_oUnderThreshold;
            }
            else
            {
                // The band is the first bound greater than the magnitude: bounds 0.5 and 1 with
                // magnitude 0.7 give band 1, and when no bound is greater the band stays 0.
                int iMagnitude = 0;
                float fMagnitude = m_vAmountToUse.magnitude;
                for (int i = 0; i < m_afMagnitudes.Length; ++i)
                {
                    if (fMagnitude < m_afMagnitudes[i])
                    {
                        iMagnitude = i;
                        break;
                    }
                }

                // Angle is measured clockwise from straight up, from 0 to 360.
                float fAngle = UnityUtils.angleFrom0to360Clockwise(Vector2.up, m_vAmountToUse);

                newChild = null;
                // Sector i lies between bounds i-1 and i: bounds 0, 90, 180, 270, 360 put 100
                // degrees in sector 2, and an angle in no range uses index 0.
                for (int i = 1; i < m_afAngles.Length; ++i)
                {
                    if (Utils.isBetween(fAngle, m_afAngles[i - 1], m_afAngles[i]))
                    {
                        newChild = getChild(iMagnitude, i);
                        break;
                    }
                }

                if (newChild == null)
                {
                    newChild = getChild(iMagnitude, 0);
                }
            }

            // Events play only when the chosen child changes, not every frame.
            if (m_oCurrentChild != newChild)
            {
                FENVERIXUtils.playEvents(newChild.gameObject, false);
                m_oCurrentChild = newChild;
            }
        }

        //functions
        private Transform getChild(int _iMagnitude, int _iAngle)
        {
            // Bands 0 to 2 select the three child arrays, each indexed by sector; any other band
            // returns null.
            switch (_iMagnitude)
            {
                case 0:
                    return m_aoChilds1[_iAngle];
                case 1:
                    return m_aoChilds2[_iAngle];
                case 2:
                    return m_aoChilds3[_iAngle];
            }

            return null;
        }
    }
}
