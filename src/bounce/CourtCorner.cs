/*
 * Tags a scene object as one of the court's four corners, and renames the object to the chosen
 * corner's enum name whenever the inspector validates the component.
 */
using UnityEngine;

namespace bounce
{
    public class CourtCorner : MonoBehaviour
    {
        public enum CornerPosition
        {
            NEAR_LEFT,
            FAR_LEFT,
            NEAR_RIGHT,
            FAR_RIGHT,
        }

        private const float X = 15.0f;
        private const float Y = 8.5f;

        public CornerPosition m_eECornerPosition;

        private void OnValidate()
        {
            //for naming in the scene
            gameObject.name = m_eECornerPosition.ToString();
        }
    }

}
