/*
 * Per-team state that remembers the current three-point line size and answers AI probability
 * queries from the current difficulty's override for that size. It starts at NORMAL and reset
 * returns it there. The override indexer maps NORMAL to null, so in that state every query returns
 * null. updateSize changes the size used by later queries.
 */
namespace bounce
{
    public class Dynamic3PointSizeDifficultyState
    {
        private CourtManager.eSize3Pointer m_eCurrentSize3Pointer = CourtManager.eSize3Pointer.NORMAL;

        private Dynamic3PointSizeDifficulty DifficultyStats => SceneSingleton<AIDifficultyManager>.Instance.m_oCurrentAIDifficulty.m_oPartyModesDifficulty.m_oDynamic3PointDifficulty;

        /// <summary>
        /// Only the three-point shot, alley-oop and dunk identifiers have overrides; any other
        /// identifier returns null.
        /// </summary>
        public float? getProbability(AIDifficultyTeamState.eProbabilityIdentifier _eProbabilityIdentifier)
        {
            switch (_eProbabilityIdentifier)
            {
                case AIDifficultyTeamState.eProbabilityIdentifier.SHOOT_3POINT:
                    return DifficultyStats[m_eCurrentSize3Pointer]?.m_fShoot3PointProbability;
                case AIDifficultyTeamState.eProbabilityIdentifier.ALLEY_OOP:
                    return DifficultyStats[m_eCurrentSize3Pointer]?.m_fAlleyOopProvability;
                case AIDifficultyTeamState.eProbabilityIdentifier.DUNK:
                    return DifficultyStats[m_eCurrentSize3Pointer]?.m_fDunkProvability;
                default:
                    return null;
            }
        }

        public void updateSize(CourtManager.eSize3Pointer _eSize3Pointer)
        {
            m_eCurrentSize3Pointer = _eSize3Pointer;
        }

        public void reset()
        {
            m_eCurrentSize3Pointer = CourtManager.eSize3Pointer.NORMAL;
        }
    }
}
