/*
 * Narrates a team by its numeric id, reading either the mascot table or the regular team table
 * according to the event's IsMascot flag.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "TeamsNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/TeamsNarratorBehaviour", order = 1)]
    public class TeamsNarratorBehaviour : NarrationBehaviour<TeamNarrationEvent>
    {
        [SerializeField] private DictionaryWrapper<int> m_iTeamsAudioByIds = new DictionaryWrapper<int>();
        [SerializeField] private DictionaryWrapper<int> m_iMascotTeamsAudioByIds = new DictionaryWrapper<int>();
        [SerializeField] private DictionaryWrapper<string> m_iNickNamesAudioIds = new DictionaryWrapper<string>();
        
        [NarrationCheck]
        private bool TryTeam(TeamNarrationEvent oTeamNarrationEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // The flag only picks the table. Both tables use the same TeamId key, and the lookup
            // result is returned directly.
            return (oTeamNarrationEvent.IsMascot ? m_iMascotTeamsAudioByIds : m_iTeamsAudioByIds).TryGetAudioList(oTeamNarrationEvent.TeamId, out narrationSound);
        }
    }
}
