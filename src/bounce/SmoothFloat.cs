/*
 * Smooths floats toward targets with Mathf.SmoothDamp. SmoothFloat keeps the current value and
 * velocity unserialized, so only the smooth time persists. SmoothedFloat adds reset and a smooth
 * call that returns the new value. SmoothedVector2 drives one SmoothedFloat per coordinate.
 */
using System;
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public class SmoothFloat
	{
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
			// SmoothDamp uses the frame time, so call this once per frame. m_fVelocity carries the
			// motion from one call to the next.
			m_fCurrent = Mathf.SmoothDamp(m_fCurrent, _fTarget, ref m_fVelocity, m_fSmoothTime);
		}
		//------------------------------------------------------------------
		public static implicit operator float(SmoothFloat _oSF)
		{
			return _oSF.m_fCurrent;
		}
	}

	/// <summary>
	/// A SmoothFloat read through reset, smooth and current.
	/// </summary>
	[System.Serializable]
	public class SmoothedFloat : SmoothFloat
	{
		public float current => m_fCurrent;

		public void reset(float _fValue)
		{
			m_fCurrent = _fValue;
			// Zeroing velocity stops the earlier motion from pushing past the new starting value.
			m_fVelocity = 0f;
		}

		public float smooth(float _fTarget)
		{
			update(_fTarget);
			return m_fCurrent;
		}
	}

	/// <summary>
	/// The two coordinates smoothed each as a SmoothedFloat, with one smooth time.
	/// </summary>
	[System.Serializable]
	public class SmoothedVector2
	{
		public float m_fSmoothTime;
		[NonSerialized] SmoothedFloat m_oX = new SmoothedFloat();
		[NonSerialized] SmoothedFloat m_oY = new SmoothedFloat();

		public void reset(Vector2 _vValue)
		{
			m_oX.reset(_vValue.x);
			m_oY.reset(_vValue.y);
		}

		public Vector2 smooth(Vector2 _vTarget)
		{
			// The shared smooth time is copied in on every call, so changes to m_fSmoothTime apply
			// immediately to both axes.
			m_oX.m_fSmoothTime = m_oY.m_fSmoothTime = m_fSmoothTime;
			return new Vector2(m_oX.smooth(_vTarget.x), m_oY.smooth(_vTarget.y));
		}
	}
}
