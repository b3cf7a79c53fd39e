/*
 * Narrates a bomb-ball event by picking one of two sound lists keyed on whether the event reports
 * a stun; the single check always applies.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "BombBallNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/BombBallNarratorBehaviour", order = 1)]
    public class BombBallNarratorBehaviour : NarrationBehaviour<BombBallEvent>
    {
        [SerializeField]
        private DictionaryWrapper<bool> _narrationSoundsByStunBool = new DictionaryWrapper<bool>();

        [NarrationCheck]
        bool TryBallStun(BombBallEvent bombBallEvent, out AudioList narrationSound)
        {
            // GetValue with the IsStunned flag selects the true or false entry of the table.
            narrationSound = _narrationSoundsByStunBool.GetValue(bombBallEvent.IsStunned);
            return true;
        }
    }
}
