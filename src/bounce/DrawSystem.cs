/*
 * Defines a serializable wrapper for a colour list, plus static tables of UI rotation angles,
 * per-index strength and inversion lookups, and seven ten-slot boolean team masks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class ColorList
    {
        [SerializeField]
        public List<Color> m_aoColors = new List<Color>();

        /// <summary>
        /// Replaces the field initializer's list with another empty one, so a new instance never
        /// holds null.
        /// </summary>
        public ColorList()
        {
            m_aoColors = new List<Color>();
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so later changes to that list show through
        /// here.
        /// </summary>
        public void setColors(List<Color> _aoColors)
        {
            m_aoColors = _aoColors;
        }
    }

    public static class Constants
    {
        /// <summary>
        /// Euler angles about Z only: up is a half turn, right and left are quarter turns in
        /// opposite directions, and down is no turn.
        /// </summary>
        public static readonly Vector3 UIupRotation = new Vector3(0.0f, 0.0f, 180.0f);
        public static readonly Vector3 UIrightRotation = new Vector3(0.0f, 0.0f, 90.0f);
        public static readonly Vector3 UIdownRotation = new Vector3(0.0f, 0.0f, 0.0f);
        public static readonly Vector3 UIleftRotation = new Vector3(0.0f, 0.0f, -90.0f);

        private static int[] m_iStrenghtDrawSystem = new int[]
        {
            0,1,1,2,2,2,3,3,3,4,4,4,5,5,6
        };

        private static bool[] m_iInvertedDrawSystem = new bool[]
        {
            true, true, false, true, false, true, true, false, true, true, false, true, true, false, true
        };

        /// <summary>
        /// Index must be 0 to 14, since the table has 15 entries; anything outside throws
        /// IndexOutOfRangeException. GetInvertedDraw reads its parallel 15-entry table the same
        /// way.
        /// </summary>
        public static int GetStrenghtValue (int iIndex)
        {
            return m_iStrenghtDrawSystem[iIndex];
        }

        public static bool GetInvertedDraw(int iIndex)
        {
            return m_iInvertedDrawSystem[iIndex];
        }

        /// <summary>
        /// Each team mask has ten slots led by a run of true values: 8 here, then 7, 6, 5, 4, 3 and
        /// 2 in the arrays below.
        /// </summary>
        public static bool[] m_iPerfectTeams = new bool[]
        {
            true, true, true, true, true, true, true, true, false, false
        };

        public static bool[] m_iBestTeams = new bool[]
        {
            true, true, true, true, true, true, true, false, false, false
        };

        public static bool[] m_iGooodTeams = new bool[]
        {
            true, true, true, true, true, true, false, false, false, false
        };

        public static bool[] m_iMidTeams = new bool[]
        {
            true, true, true, true, true, false, false, false, false, false
        };

        public static bool[] m_iRegularTeams = new bool[]
        {
            true, true, true, true, false, false, false, false, false, false
        };

        public static bool[] m_iBadTeams = new bool[]
        {
            true, true, true, false, false, false, false, false, false, false
        };

        public static bool[] m_iWorstTeams = new bool[]
        {
            true, true, false, false, false, false, false, false, false, false
        };

    }
}
