/*
 * Serializable struct describing one customization control: a name, a ControlType, the target
 * transforms and a set of typed parameter fields. The private is*Visible checks test whether
 * m_controlType appears in the matching CustomizationControlTools array, so those static tables
 * decide which parameter fields apply to each type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public struct CustomizationControl
	{
		public string m_name;
		public ControlType m_controlType;
		public Transform[] m_controlObjects;
		public string m_string;
		public int[] m_ints;
		public Vector2 m_vector2;
		public Vector3 m_vector3;
		public Transform[] m_counterScaleObjects;

		/// <summary>
		/// NonSerialized, so it is not saved with the struct and stays null until something assigns
		/// it.
		/// </summary>
		[System.NonSerialized] public List<string> m_linkedControls;

		/// <summary>
		/// Joins the name and the enum name, e.g. a control named "Hair" of type Color gives "Hair
		/// - Color".
		/// </summary>
		string Name 
		{
			get { return m_name + " - " + m_controlType.ToString(); }
		}

		private bool isStringVisible() {
			return Utils.contains(CustomizationControlTools.m_acString, m_controlType);
		}

		private bool isIntsVisible() {
			return Utils.contains(CustomizationControlTools.m_acInts, m_controlType);
		}


		private bool isVector2Visible() {
			return Utils.contains(CustomizationControlTools.m_acVector2, m_controlType);
		}

		private bool isVector3Visible() {
			return Utils.contains(CustomizationControlTools.m_acVector3, m_controlType);
		}

		private bool isCounterScaleVisible() {
			return Utils.contains(CustomizationControlTools.m_acCounterScale, m_controlType);
		}
	}

}
