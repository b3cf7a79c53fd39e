/*
 * Serializable value for one avatar control: a name plus a float, a string or an RGBA colour.
 * m_controlValueType records which field matters, and each typed constructor sets it. Clone makes
 * a shallow copy.
 */
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public class ControlValue : System.ICloneable
	{

		public string m_name;
		public ControlValueType m_controlValueType;
		public float m_float; //scale (3)
		public string m_string = ""; //mesh, texture (1)
		/// <summary>
		/// Stored as r, g, b, a, in the order the Color constructor writes them.
		/// </summary>
		public float[] m_color = new float[0]; //body color, head color

		public ControlValue () {}

		public ControlValue (string name, string value)
		{
			m_name = name;
			m_controlValueType = ControlValueType.String;
			m_string = value;
		}

		public ControlValue (string name, float value)
		{
			m_name = name;
			m_controlValueType = ControlValueType.Float;
			m_float = value;
		}

		public ControlValue (string name, Color value)
		{
			m_name = name;
			m_controlValueType = ControlValueType.Color;
			m_color = new float[]{value.r,value.g,value.b,value.a};
		}

		//■ System.ICloneable
		public object Clone()
		{
			// MemberwiseClone is shallow, so the clone shares the m_color array, and changing an
			// element affects both copies.
			return this.MemberwiseClone();
		}

		public bool isString()
		{
			return m_controlValueType == ControlValueType.String;
		}

		public bool isFloat()
		{
			return m_controlValueType == ControlValueType.Float;
		}

		public bool isColor()
		{
			return m_controlValueType == ControlValueType.Color;
		}
	}
}
