using System;
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public class SmoothFloat
	{
		/// <summary>
		/// Current value and velocity aren't saved, so every load starts smoothing from zero.
		/// </summary>
		[NonSerialized]
		public float m_fCurrent;
		[NonSerialized]
		public float m_fVelocity;
		public float m_fSmoothTime;

		//------------------------------------------------------------------
		public void initialize(float _fSmoothTime)
		{
			m_fSmoothTime = _fSmoothTime;
		}
		//------------------------------------------------------------------
		public void update(float _fTarget)
		{
			// Velocity carries over between calls and SmoothDamp uses Time.deltaTime, so call this
			// once per frame.
			m_fCurrent = Mathf.SmoothDamp(m_fCurrent, _fTarget, ref m_fVelocity, m_fSmoothTime);
		}
		//------------------------------------------------------------------
		public static implicit operator float(SmoothFloat _oSF)
		{
			return _oSF.m_fCurrent;
		}
	}
}
