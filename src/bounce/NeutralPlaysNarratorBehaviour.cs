/*
 * Holds three serialized sound lists for neutral-play events and declares no narration checks of
 * its own.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "NeutralPlaysNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/NeutralPlaysNarratorBehaviour", order = 1)]
    public class NeutralPlaysNarratorBehaviour : NarrationBehaviour<NeutralPlayEvent>
    {
        [SerializeField]
        AudioList m_oPlayStartNeutralTeam;
        [SerializeField]
        AudioList m_oPlayStartNeutral;
        [SerializeField]
        AudioList m_oPlayOffsTeamPerformance;
    }
}
