/*
 * Caches the season manager and team manager singletons in Awake for this team-picking screen.
 */
namespace bounce
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PickTeamSeasonUI : MonoBehaviour
    {
        [SerializeField] private Image m_oLeftLogo = null;
        [SerializeField] private Image m_oRightLogo = null;

        private SeasonManager m_oSeasonManager;
        private BasketTeamManager m_oBasketTeamManager;
        private BasketTeam m_oBasketTeamA;
        private BasketTeam m_oBasketTeamB;
        
        void Awake()
        {
            // The singletons are read in Awake, so they must exist before this component wakes.
            m_oSeasonManager = SceneSingleton<SeasonManager>.Instance;
            m_oBasketTeamManager = SceneSingleton<BasketTeamManager>.Instance;
        }

        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
