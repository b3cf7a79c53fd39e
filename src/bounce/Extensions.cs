using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public static class Extensions
    {
        public static bool isNullOrEmpty<T>(this ICollection<T> _ao)
        {
            return _ao == null || _ao.Count == 0;
        }

        /// <summary>
        /// True for a null reference and for an object the engine has destroyed.
        /// </summary>
        public static bool isNullOrDestroyed(this Object _o)
        {
            return _o == null;
        }
    }
}
