/*
 * Groups the AI difficulty tuning of the five party modes so that a full set can live on one
 * difficulty level and be blended between two levels. interpolate applies the same pair of weights
 * to each mode's own interpolate and writes each blend into this object's members.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    [Serializable]
    public class PartyModesDifficulty
    {
        //------------------------------------------------------------------------------------------------------------//
        // METHODS																									  //
        //------------------------------------------------------------------------------------------------------------//
        
        public void interpolate(PartyModesDifficulty _oCurrent, float _fCurrentPercentage, PartyModesDifficulty _oNext, float _fNextPercentage)
        {
            // Each call goes through a member of this object and of both arguments, so all five
            // fields must be set in all three objects or a NullReferenceException follows. The
            // call order does not matter, because each call touches only its own mode.
            this.m_oBoomBallDifficulty.interpolate(_oCurrent.m_oBoomBallDifficulty, _fCurrentPercentage, _oNext.m_oBoomBallDifficulty, _fNextPercentage);
            this.m_oLiveBallDifficulty.interpolate(_oCurrent.m_oLiveBallDifficulty, _fCurrentPercentage, _oNext.m_oLiveBallDifficulty, _fNextPercentage);
            this.m_oElectroBallDifficulty.interpolate(_oCurrent.m_oElectroBallDifficulty, _fCurrentPercentage, _oNext.m_oElectroBallDifficulty, _fNextPercentage);
            this.m_oFoldingRimDifficulty.interpolate(_oCurrent.m_oFoldingRimDifficulty, _fCurrentPercentage, _oNext.m_oFoldingRimDifficulty, _fNextPercentage);
            this.m_oDynamic3PointDifficulty.interpolate(_oCurrent.m_oDynamic3PointDifficulty, _fCurrentPercentage, _oNext.m_oDynamic3PointDifficulty, _fNextPercentage);
        }

        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//

        public BoomBallDifficulty m_oBoomBallDifficulty;
        public LiveBallDifficulty m_oLiveBallDifficulty;
        public ElectroBallDifficulty m_oElectroBallDifficulty;
        public FoldingRimDifficulty m_oFoldingRimDifficulty;
        public Dynamic3PointSizeDifficulty m_oDynamic3PointDifficulty;
    }
}
