/*
 * Stores RGBA as four public floats so a color can be serialized. It converts to and from Color
 * through the color property and the two implicit operators.
 */
using UnityEngine;

namespace bounce
{
	/// <summary>
	/// Serializable wrapper for Unity's built-in Color struct.
	/// </summary>
	[System.Serializable]
	public struct SerializableColor
	{
		public float r;
		public float g;
		public float b;
		public float a;

		// ------------------------------------------------------------------
		public Color color
		{
			get { return new Color(r, g, b, a); }
			set
			{
				r = value.r;
				g = value.g;
				b = value.b;
				a = value.a;
			}
		}

		// ------------------------------------------------------------------
		public SerializableColor(Color c)
		{
			r = c.r;
			g = c.g;
			b = c.b;
			a = c.a;
		}
		// ------------------------------------------------------------------
		public SerializableColor(float[] aoComponents)
		{
			// Missing components default to 1. A null or empty array gives opaque white, and {0.5,
			// 0.2} gives (0.5, 0.2, 1, 1).
			int iCount = aoComponents != null ? aoComponents.Length : 0;
			r = iCount > 0 ? aoComponents[0] : 1.0f;
			g = iCount > 1 ? aoComponents[1] : 1.0f;
			b = iCount > 2 ? aoComponents[2] : 1.0f;
			a = iCount > 3 ? aoComponents[3] : 1.0f;
		}
		// ------------------------------------------------------------------
		public Vector3 toVector3()
		{
			// Alpha is dropped.
			return new Vector3(r, g, b);
		}
		// ------------------------------------------------------------------
		public static implicit operator Color(SerializableColor instance)
		{
			return instance.color;
		}
		// ------------------------------------------------------------------
		public static implicit operator SerializableColor(Color _color)
		{
			// Setting color on a default struct fills all four channels.
			return new SerializableColor() { color = _color };
		}
		// ------------------------------------------------------------------
		public static SerializableColor operator *(SerializableColor oColor, float fScale)
		{
			// Scales all four channels including alpha, without clamping. (1, 0.5, 0, 1) times 2
			// gives (2, 1, 0, 2).
			SerializableColor oRes = new SerializableColor();
			oRes = oColor;
			oRes.r *= fScale;
			oRes.g *= fScale;
			oRes.b *= fScale;
			oRes.a *= fScale;
			return oRes;
		}
	}
}
