/*
 * On activation, fills the score popup with the last points scored and a singular or plural word,
 * using the Arabic text fields and prefab when the saved language is arSA and the default ones
 * otherwise; deactivate hides both prefabs.
 */
using TMPro;
using UnityEngine;

namespace bounce
{
    public class UIScoreUpdate : Behavior
    {
        [SerializeField]
        private RTLTMPro.RTLTextMeshPro m_oScoreWordText;
        [SerializeField]
        private RTLTMPro.RTLTextMeshPro m_oARScoreWordText;
        [SerializeField]
        private RTLTMPro.RTLTextMeshPro m_oPointsText;
        [SerializeField]
        private RTLTMPro.RTLTextMeshPro m_oARPointsText;
        [SerializeField]
        private GameObject m_oScoreWordPrefab;
        [SerializeField]
        private GameObject m_oARScoreWordPrefab;

        override public void activate()
        {
            bool isArabic = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_sLanguage == "arSA";
            var scoreWordText = isArabic ? m_oARScoreWordText : m_oScoreWordText;
            var pointsText = isArabic ? m_oARPointsText : m_oPointsText;
            m_oARScoreWordPrefab.SetActive(isArabic);
            m_oScoreWordPrefab.SetActive(!isArabic);

            int points = StateMachineSingleton<GameplayManager>.Instance.GetLastPointsScore();
            // Counts of 1 or less, including 0, use the one-point key; higher counts use the
            // plural key.
            scoreWordText.text = points <= 1 ? Localization.getTranslation("menus_ui", "menu_score_onePoint", false, false) : Localization.getTranslation("menus_ui", "menu_score_points", false, false);
            pointsText.text = points.ToString();

            // Texts are filled before base.activate so they are already in place when the base
            // activation runs.
            base.activate();
        }
        override public void deactivate()
        {
            m_oScoreWordPrefab.SetActive(false);
            m_oARScoreWordPrefab.SetActive(false);
            base.deactivate();
        }
    }
}
