using UnityEngine;

namespace bounce
{
    /// <summary>
    /// A fuzzy truth: 0 is completely false, 1 completely true. A bounded truth keeps its value
    /// within [0, 1]; an unbounded one keeps any value, so scores can add up beyond 1. A value type,
    /// so a copy (from a cache, a dictionary, True or False) is changed without touching the original.
    /// </summary>
    public struct Truth
    {
        // ================================================================ //
        // DATA
        // ================================================================ //

        public static readonly Truth True = new Truth(1f);
        public static readonly Truth False = new Truth(0f);

        private float m_fValue;
        private bool m_bBounded;

        /// <summary>
        /// Setting it on a bounded truth clamps the value to [0, 1].
        /// </summary>
        public float Value
        {
            get { return m_fValue; }
            set { m_fValue = m_bBounded ? Mathf.Clamp01(value) : value; }
        }

        // ================================================================ //
        // CONSTRUCTION
        // ================================================================ //

        public Truth(float _fValue, bool _bBounded = true)
        {
            m_bBounded = _bBounded;
            m_fValue = _bBounded ? Mathf.Clamp01(_fValue) : _fValue;
        }

        public Truth(bool _bValue, bool _bBounded = true) : this(_bValue ? 1f : 0f, _bBounded)
        {
        }

        public static implicit operator Truth(bool _bValue) { return new Truth(_bValue); }
        public static implicit operator Truth(float _fValue) { return new Truth(_fValue); }

        // ================================================================ //
        // METHODS
        // ================================================================ //

        public bool isCompletelyFalse()
        {
            return m_fValue <= 0f;
        }

        /// <summary>
        /// Turns the value v into 1 - v.
        /// </summary>
        public void negate()
        {
            Value = 1f - m_fValue;
        }

        /// <summary>
        /// Bounding again clamps the current value to [0, 1].
        /// </summary>
        public void setBounded(bool _bBounded)
        {
            m_bBounded = _bBounded;
            Value = m_fValue;
        }

        /// <summary>
        /// Maps the value of _oTruth from [0, 1] onto [_fFrom, _fTo], without clamping the factor;
        /// the result keeps _oTruth's boundedness.
        /// </summary>
        public static Truth lerp(Truth _oTruth, float _fFrom, float _fTo)
        {
            return new Truth(Mathf.LerpUnclamped(_fFrom, _fTo, _oTruth.m_fValue), _oTruth.m_bBounded);
        }

        // ================================================================ //
        // OPERATORS
        // ================================================================ //
        // A result is bounded only when both sides are; equality and order look at the value only.

        public static Truth operator *(Truth _a, Truth _b) { return new Truth(_a.m_fValue * _b.m_fValue, _a.m_bBounded && _b.m_bBounded); }
        public static Truth operator +(Truth _a, Truth _b) { return new Truth(_a.m_fValue + _b.m_fValue, _a.m_bBounded && _b.m_bBounded); }

        public static bool operator ==(Truth _a, Truth _b) { return _a.m_fValue == _b.m_fValue; }
        public static bool operator !=(Truth _a, Truth _b) { return _a.m_fValue != _b.m_fValue; }
        public static bool operator >(Truth _a, Truth _b) { return _a.m_fValue > _b.m_fValue; }
        public static bool operator <(Truth _a, Truth _b) { return _a.m_fValue < _b.m_fValue; }

        public override bool Equals(object _o) { return _o is Truth && this == (Truth)_o; }
        public override int GetHashCode() { return m_fValue.GetHashCode(); }
    }
}
