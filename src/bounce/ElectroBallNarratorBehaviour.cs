/*
 * Gives every electro burst event the same serialized sound list; its one check ignores the event
 * fields and always reports a match.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "ElectroBallNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/ElectroBallNarratorBehaviour", order = 1)]
    public class ElectroBallNarratorBehaviour : NarrationBehaviour<ElectroBurstEvent>
    {
        [SerializeField]
        private AudioList _electroBallNarrationSounds;

        [NarrationCheck]
        bool TryElectroBall(ElectroBurstEvent electroBurstEvent, out AudioList narrationSound)
        {
            narrationSound = _electroBallNarrationSounds;
            return true;
        }
    }
}
