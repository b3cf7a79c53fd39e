/*
 * Describes the active party mode at quarter start from a table keyed by party modifier. With no
 * modifier set it uses the None entry, and only in period 0; with one set it looks up the modifier
 * carried by the event.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "PartyModeDescriptionBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/PartyModeDescriptionBehaviour", order = 1)]
    public class PartyModeDescriptionBehaviour : NarrationBehaviour<PartyModeDescription>
    {
        [SerializeField]
        DictionaryWrapper<ePartyModifier> m_oPartModeDescriptions = new DictionaryWrapper<ePartyModifier>();

        [NarrationCheck]
        bool TryConcreteModeDescription(PartyModeDescription quarterStartedEvent, out AudioList narrationSound)
        {
            narrationSound = null;

            if (SceneSingleton<PartyManager>.Instance.PartyModifier == null)
            {
                // Without a modifier only period 0 narrates; later periods reject.
                if (StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_iPeriod != 0)
                {
                    return false;
                }
                else
                {
                    m_oPartModeDescriptions.TryGetAudioList(ePartyModifier.None, out narrationSound);
                    return true;
                }
            }

            // Reached only with a modifier set, so the result is whether the table has an entry
            // for the event's modifier.
            return (SceneSingleton<PartyManager>.Instance.PartyModifier == null) ? false : m_oPartModeDescriptions.TryGetAudioList(quarterStartedEvent.PartyModifier, out narrationSound);
        }
    }
}
