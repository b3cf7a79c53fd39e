/*
 * Static lookup tables listing, for each parameter field of CustomizationControl, the control
 * types that use it. A type can appear in several tables; AnimationLayer, for instance, uses the
 * string, ints and Vector2 fields.
 */
using UnityEngine;

namespace bounce
{
	public class CustomizationControlTools
	{
		static public ControlType[] m_acString = new ControlType[]
		{
			ControlType.AnimationLayer,
			ControlType.Color,
			ControlType.TextureChange,
			ControlType.AnimatorParameterFloat,
		};

		static public ControlType[] m_acInts = new ControlType[]
		{
			ControlType.AnimationLayer,
			ControlType.Blendshape,
		};

		static public ControlType[] m_acVector2 = new ControlType[]
		{
			ControlType.AnimationLayer,
			ControlType.Blendshape,
			ControlType.ScaleDecal,
			ControlType.Scale,
			ControlType.MoveRelative,
			ControlType.RotateAxis,
			ControlType.AnimatorParameterFloat,
		};

		static public ControlType[] m_acVector3 = new ControlType[]
		{
			ControlType.Scale,
			ControlType.MoveRelative,
			ControlType.RotateAxis,
		};

		/// <summary>
		/// Holds a single default-valued entry, so only a control whose type equals
		/// default(ControlType) reports its counter-scale field as visible.
		/// </summary>
		static public ControlType[] m_acCounterScale = new ControlType[1];
	}
}
