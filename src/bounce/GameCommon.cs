/*
 * Scene-wide singleton that holds match and mode settings shared across menus: the current
 * BasketMatchSettings, party and practice flags, season and playoff flags, and the AI difficulty.
 * Awake seeds the settings with one player input for team 0, and setDefaultSettings rebuilds them
 * with fixed teams. Game speed lives in the save data as a factor from SPEED_FACTORS. It is
 * converted to and from an index here, and season or playoff games override it to 1.
 */
using UnityEngine;
using bounce;

namespace bounce
{
    public class GameCommon : SceneSingleton<GameCommon>
    {
        public BasketMatchSettings m_oBasketMatchSettings = new BasketMatchSettings();
        [System.NonSerialized] public bool m_bPartyMode = false;
        [SerializeField] private float m_AIDifficulty = 0;
        [System.NonSerialized] public ePractice m_ePractice = ePractice.NONE;

        public bool m_bComingFromPlayOffs;
        public bool m_bPlayingPlayOffs;


        public bool m_bPlayingSeason;
        public bool m_bComingFromSeason;
        

        public override void Awake()
        {
            base.Awake();
            // Runs after base.Awake, so the settings start with a team-0 input holding player ID
            // 0; team 1 inputs are left untouched.
            initializeMatchSettings();
        }

        public void resetControllerForMenu ()
        {
            SceneSingleton<RewiredManager>.Instance.RequirePlayingPlayers(false);
        }

        private void initializeMatchSettings()
        {
            m_oBasketMatchSettings.m_aoPlayerInputsForTeam0 = new BasketMatchSettings.PlayerInput[1];
            BasketMatchSettings.PlayerInput pi = new BasketMatchSettings.PlayerInput();
            pi.m_iPlayerId = 0;

            m_oBasketMatchSettings.m_aoPlayerInputsForTeam0[0] = pi;
        }

        public static string FORCE_PRACTICE = "ForcePractice";

        public void setMatchSettings(BasketMatchSettings _oSettings)
        {
            m_oBasketMatchSettings = _oSettings;
        }

        public BasketMatchSettings getMatchSettings ()
        {
            return m_oBasketMatchSettings;
        }

        /// <summary>
        /// Leaves the settings null, so getMatchSettings returns null until setMatchSettings or
        /// setDefaultSettings runs; setDefaultSettings recreates the object in that case.
        /// </summary>
        public void resetMatchSettings ()
        {
            m_oBasketMatchSettings = null;
        }

        public void setDefaultSettings ()
        {
            if (m_oBasketMatchSettings == null)m_oBasketMatchSettings = new BasketMatchSettings();

            m_oBasketMatchSettings.m_aoPlayerInputsForTeam0 = new BasketMatchSettings.PlayerInput[1];
                BasketMatchSettings.PlayerInput pi = new BasketMatchSettings.PlayerInput();
                pi.m_iPlayerId = 0;

                m_oBasketMatchSettings.m_aoPlayerInputsForTeam0[0] = pi;

            // Team 1 gets an empty input array, so only team 0 has a player input.
            m_oBasketMatchSettings.m_aoPlayerInputsForTeam1 = new BasketMatchSettings.PlayerInput[0];

            // Both teams come from fixed IDs in BasketTeamManager.
            m_oBasketMatchSettings.m_oTeam0 = SceneSingleton<BasketTeamManager>.Instance.getTeam(-3);
            m_oBasketMatchSettings.m_oTeam1 = SceneSingleton<BasketTeamManager>.Instance.getTeam(-22);
        }

        public void activatePartyMode()
        {
            m_bPartyMode = true;
        }
        
        public void resetPartyMode()
        {
            m_bPartyMode = false;
        }

        public bool isPartyMode()
        {
            return m_bPartyMode;
        }
        
        /// <summary>
        /// Stored as 0-100, and the ratio below maps it to 0-1; for example, SetDifficulty(150)
        /// stores 100 and gives ratio 1.0, while 40 gives 0.4.
        /// </summary>
        public void SetDifficulty(float value) { m_AIDifficulty = Mathf.Clamp(value, 0f, 100f); }
        public float GetAIDifficulty() { return m_AIDifficulty; }

        public float GetAIDifficultyRatio() { return m_AIDifficulty / 100.0f; }

        public void resetPractice()
        {
            m_ePractice = ePractice.NONE;
        }

        public void setPractice(ePractice _ePractice)
        {
            m_ePractice = _ePractice;
        }

        public void setPracticeRookie()
        {
            m_ePractice = ePractice.ROOKIE;
        }

        public void setPracticePro()
        {
            m_ePractice = ePractice.PRO;
        }

        public void setPracticeFree()
        {
            m_ePractice = ePractice.FREE;
        }

        /// <summary>
        /// Any practice value other than NONE, including FREE, counts as practice.
        /// </summary>
        public bool isPractice()
        {
            return m_ePractice != ePractice.NONE;
        }

        /// <summary>
        /// Each access builds a new array, so callers can't change the shared table; index i maps
        /// to factor 1 + 0.05*i, from 1.0 up to 1.25.
        /// </summary>
        public static float[] SPEED_FACTORS {
            get {
                return new float[] {
                    1f,
                    1.05f,
                    1.10f,
                    1.15f,
                    1.20f,
                    1.25f,
                };
            }
        }

        /// <summary>
        /// Also rebuilt on every access; holds the values 3, 5 and 7.
        /// </summary>
        public static int[] BEST_OFS {
            get {
                return new int[]
                {
                    3,
                    5,
                    7
                };
            }
        }

        /// <summary>
        /// An index outside 0-5 throws IndexOutOfRangeException.
        /// </summary>
        public void setSpeedIndex (int _iIndex)
        {
            SaveManager.saveData.m_fCurrentSpeed = SPEED_FACTORS[_iIndex];
        }

        /// <summary>
        /// Uses an exact float match against the table; for example, 1.10 returns 2, and a saved
        /// speed not in the table returns -1.
        /// </summary>
        public int getSpeedIndex()
        {
            return System.Array.IndexOf(SPEED_FACTORS, SaveManager.saveData.m_fCurrentSpeed);
        }

        public float getSpeedFactor ()
        {
            // Season and playoff games always run at factor 1.0, whatever speed is saved.
            if (m_bPlayingPlayOffs || m_bPlayingSeason) return 1.0f;
            else return SaveManager.saveData.m_fCurrentSpeed;
        }
    }
}
