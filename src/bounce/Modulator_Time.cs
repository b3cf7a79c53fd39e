/*
 * Declares no override, so it yields the base Truth.True before range mapping.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Modulators/AI Time", order = 1)]
    public class Modulator_Time : AIRuleModulator
    {
    }
}
