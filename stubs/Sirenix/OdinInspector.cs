// Stand-in for the Odin Inspector plug-in (Sirenix.OdinInspector attributes and value lists,
// Sirenix.Utilities helpers): the attributes only mark members for the editor.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Large }
    public enum Units { MetersPerSecond, DegreesPerSecond }

    /// <summary>Shows a method as a button in the editor.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute { public ButtonAttribute(ButtonSizes _eSize) { } }

    /// <summary>Shows the unit of a value in the editor.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class UnitAttribute : Attribute { public UnitAttribute(Units _eUnit) { } }

    /// <summary>The values an editor drop-down offers.</summary>
    public class ValueDropdownList<T> : List<T> { }
}

namespace Sirenix.Utilities
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this IList<T> _ao) { return _ao == null || _ao.Count == 0; }
        public static void ForEach<T>(this IEnumerable<T> _ao, Action<T> _oAction) { foreach (T o in _ao) _oAction(o); }
    }
}
