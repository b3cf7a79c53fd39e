/*
 * Fills one standings row from a team and its season record and returns itself so the call can be
 * chained. The banner becomes translucent white and the background takes the team's button color.
 * The name, wins, losses, win rate and streak are shown as plain text. A marker appears only on
 * the row of the team being played, tinted with that team's button color from BasketTeamManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace bounce {
    public class TeamRecord : MonoBehaviour {

        [SerializeField] private Image m_oTeamIcon;
        [SerializeField] private Image m_oBackGround;
        [SerializeField] private Image m_oBanner;
        [SerializeField] private TMP_Text m_oTeamName;   
        [SerializeField] private TMP_Text m_oTeamWins;
        [SerializeField] private TMP_Text m_oTeamLosses;
        [SerializeField] private TMP_Text m_oTeamWinRate;
        [SerializeField] private TMP_Text m_oTeamStreak;

        [SerializeField] private GameObject m_oPlayingTeamMarker;


        public TeamRecord SetUpTeamRecord(BasketTeam oBasketTeam, BasketTeamRecord mBasketTeamRecord) {

            m_oTeamIcon.sprite = oBasketTeam.getIcon();
         
            // Color is a struct, so the alpha is changed on a copy that is then assigned back. The
            // result is white at 0.3 alpha.
            m_oBanner.color = Color.white;
            var oNewColor = m_oBanner.color;
            oNewColor.a = 0.3f;
            m_oBanner.color = oNewColor;
            m_oBackGround.color = oBasketTeam.m_oButtonColor;
            Color oInvertedColor = m_oBackGround.color;
            m_oBackGround.color = oInvertedColor;
            m_oTeamName.text = oBasketTeam.getAbreviation();
            m_oTeamWins.text = mBasketTeamRecord.m_iVictories.ToString();
            m_oTeamLosses.text = mBasketTeamRecord.m_iLoses.ToString();
            // The float is shown with its default ToString formatting, with no rounding or percent
            // sign added.
            m_oTeamWinRate.text = mBasketTeamRecord.m_fWinRate.ToString();
            m_oTeamStreak.text = mBasketTeamRecord.m_iStreak.ToString();

            // Requires a season tournament to be in progress, since PlayingSeasonTournament is
            // read without a null check.
            if (oBasketTeam.m_iTeamUniqueId == SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingTeamID) {
                m_oPlayingTeamMarker.SetActive(true);
                m_oPlayingTeamMarker.GetComponent<Image>().color = SceneSingleton<BasketTeamManager>.Instance.getTeam(oBasketTeam.m_iTeamUniqueId).m_oButtonColor;
            } else {
                m_oPlayingTeamMarker.SetActive(false);
            }
            return this;
        }
    }
 }
