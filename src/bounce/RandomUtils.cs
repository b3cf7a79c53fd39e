using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// Random numbers. Without a seed name they come from the engine's Random; with one they come
    /// from that named stream, which initializeSeed starts (a seed of -1 picks one from the
    /// clock) or which starts from the clock when first asked.
    /// </summary>
    public static class RandomUtils
    {
        static readonly Dictionary<string, System.Random> ms_dStreams = new Dictionary<string, System.Random>();

        public static void initializeSeed(string _sName, int _iSeed)
        {
            ms_dStreams[_sName] = new System.Random(_iSeed == -1 ? Environment.TickCount : _iSeed);
        }

        /// <summary>
        /// A number from 0 to 1.
        /// </summary>
        public static float value(string _sSeed = null)
        {
            if (string.IsNullOrEmpty(_sSeed)) return UnityEngine.Random.value;
            if (!ms_dStreams.ContainsKey(_sSeed)) initializeSeed(_sSeed, -1);
            return (float)ms_dStreams[_sSeed].NextDouble();
        }

        public static float range(float _fMin, float _fMax) { return UnityEngine.Random.Range(_fMin, _fMax); }
        public static float range(Vector2 _vRange) { return range(_vRange.x, _vRange.y); }

        /// <summary>
        /// A whole number from _iMin up to (not including) _iMax.
        /// </summary>
        public static int rangeInt(int _iMin, int _iMax) { return UnityEngine.Random.Range(_iMin, _iMax); }

        public static Vector3 insideUnitSphere() { return UnityEngine.Random.insideUnitSphere; }

        /// <summary>
        /// A point of the unit disc, uniform over its area.
        /// </summary>
        public static Vector2 insideUnitCircleUniformly()
        {
            float fAngle = value() * 2f * Mathf.PI;
            return new Vector2(Mathf.Cos(fAngle), Mathf.Sin(fAngle)) * Mathf.Sqrt(value());
        }

        public static int getRandomIndex<T>(List<T> _ao, string _sSeed = null)
        {
            return Mathf.Min((int)(value(_sSeed) * _ao.Count), _ao.Count - 1);
        }

        public static T getRandomElement<T>(this List<T> _ao, string _sSeed = null) { return _ao[getRandomIndex(_ao, _sSeed)]; }

        public static void shuffle<T>(this List<T> _ao)
        {
            for (int i = _ao.Count - 1; i > 0; i--)
            {
                int j = rangeInt(0, i + 1);
                (_ao[i], _ao[j]) = (_ao[j], _ao[i]);
            }
        }
    }
}
