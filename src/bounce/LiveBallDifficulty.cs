/*
 * Holds the live ball mode's AI tuning: the range that LiveBallDifficultyState draws its best
 * shoot time offset from. The range can be blended from two difficulty levels.
 */
using UnityEngine;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class LiveBallDifficulty : MonoBehaviour
    {
        //------------------------------------------------------------------------------------------------------------//
        // METHODS																									  //
        //------------------------------------------------------------------------------------------------------------//

        public void interpolate(LiveBallDifficulty _oCurrent, float _fCurrentPercentage, LiveBallDifficulty _oNext, float _fNextPercentage)
        {
            // Takes a weighted sum of both ranges. The code does not rescale the weights, so the
            // result is a true blend only when they add to 1. For example, current (1, 2) at 0.25
            // and next (3, 4) at 0.75 give (2.5, 3.5).
            this.m_v2MinimumRemaingTimeToShoot = (_oCurrent.m_v2MinimumRemaingTimeToShoot * _fCurrentPercentage) + (_oNext.m_v2MinimumRemaingTimeToShoot * _fNextPercentage);
        }

        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//
        
        public Vector2 m_v2MinimumRemaingTimeToShoot = new Vector2();
    }
}
