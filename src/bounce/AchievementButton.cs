/*
 * Builds the achievements menu. One AchievementButton is cloned from a hidden template for each
 * entry in the AchievementsManager list, so button i and achievement i share an index throughout.
 * initialize creates the clones, links them into a wrap-around grid for controller navigation, and
 * then shows completion state. activate reapplies localized names, the selected entry's text and,
 * when the language moves into or out of jaJP/koKR, the label wrapping mode. update follows the
 * MenuCanvas selection to fill the title, description and progress slider. initialize has to run
 * before the other methods, because they index into the array it builds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;

namespace bounce
{
    /// <summary>
    /// One grid cell of the achievements menu; m_index is its achievement's position in the manager
    /// list and maps a selected GameObject back to its data.
    /// </summary>
    public class AchievementButton : MonoBehaviour
    {
        public RTLTextMeshPro m_text;
        public Image m_image;
        public Image m_completedImage;
        public int m_index;

        /// <summary>
        /// Label material while not hovered; m_oFontSelected replaces it while hovered.
        /// </summary>
        [SerializeField] private Material m_oFont;
        [SerializeField] private Material m_oFontSelected;

        /// <summary>
        /// Called with false on the previous selection and true on the new one, so the selected
        /// material follows the cursor.
        /// </summary>
        public void SetHovered(bool bHovered)
        {
            m_text.fontMaterial = bHovered ? m_oFontSelected : m_oFont;
        }

        public void SetColor(Color oColor)
        {
            m_text.color = oColor;
        }
    }

    public class AchievementsBehavior : Behavior
    {
        [SerializeField] private MenuCanvas m_menuCanvas;
        [SerializeField] private AchievementButton m_source;
        [SerializeField] private RTLTextMeshPro m_oSelectedTitle;
        [SerializeField] private RTLTextMeshPro m_oSelectedDetails;
        [SerializeField] private Slider m_slider;
        [SerializeField] private RTLTextMeshPro m_sliderProgress;
        [SerializeField] private Slider m_sliderTotal;
        [SerializeField] private RTLTextMeshPro m_sliderTotalProgress;

        [SerializeField] private Color m_oCompletedColor;
        [SerializeField] private Color m_oNonCompletedColor;

        /// <summary>
        /// Clones indexed like the AchievementsManager list, built once in initialize.
        /// </summary>
        private AchievementButton[] m_achievements;
        /// <summary>
        /// Selection seen on the previous update; a difference from MenuCanvas.GetLastSelected
        /// triggers a refresh of the details panel.
        /// </summary>
        private GameObject m_lastSelected;

        private int m_iCols = 5;

        private string m_sLastLangauge;

        protected override void initialize()
        {
            base.initialize();
            GridLayoutGroup oColGrid = m_source.GetComponentInParent<GridLayoutGroup>(true);
            // The column count is read from the grid so that the navigation math matches the
            // visual layout.
            m_iCols = oColGrid.constraintCount;

            m_achievements = new AchievementButton[StateMachineSingleton<AchievementsManager>.Instance.m_achievements.Count];
            for (int i = 0; i < StateMachineSingleton<AchievementsManager>.Instance.m_achievements.Count; i++)
            {
                // Clones are parented beside the template so the same GridLayoutGroup lays them
                // out.
                m_achievements[i] = Instantiate(m_source.gameObject, m_source.transform.parent).GetComponent<AchievementButton>();
                m_achievements[i].m_text.text = StateMachineSingleton<AchievementsManager>.Instance.m_achievements[i].getName();
                m_achievements[i].m_image.sprite = StateMachineSingleton<AchievementsManager>.Instance.m_achievements[i].m_image;
                m_achievements[i].m_completedImage.sprite = StateMachineSingleton<AchievementsManager>.Instance.m_achievements[i].m_completedImage;
                m_achievements[i].m_index = i;
            }

            // Navigation wraps at every edge. With 12 buttons and 5 columns, left from 0 goes to
            // 11, right from 11 goes to 0, up from 2 goes to 2 + 12 - 5 = 9, and down from 9 (not
            // below 12 - 5 = 7) goes to 9 % 5 = 4.
            for (int i = 0; i < m_achievements.Length; i++)
            {
                Navigation buttonNavigation = m_achievements[i].GetComponent<Button>().navigation;

                if (i > 0) buttonNavigation.selectOnLeft = m_achievements[i - 1].GetComponent<Button>();
                else buttonNavigation.selectOnLeft = m_achievements[m_achievements.Length - 1].GetComponent<Button>();

                if (i >= m_iCols) buttonNavigation.selectOnUp = m_achievements[i - m_iCols].GetComponent<Button>();
                else buttonNavigation.selectOnUp = m_achievements[i + m_achievements.Length - m_iCols].GetComponent<Button>();

                if (i < m_achievements.Length - 1) buttonNavigation.selectOnRight = m_achievements[i + 1].GetComponent<Button>();
                else buttonNavigation.selectOnRight = m_achievements[0].GetComponent<Button>();

                if (i < m_achievements.Length - m_iCols) buttonNavigation.selectOnDown = m_achievements[i + m_iCols].GetComponent<Button>();
                else buttonNavigation.selectOnDown = m_achievements[i % m_iCols].GetComponent<Button>();

                // Navigation is a struct, so the edited copy has to be assigned back to take
                // effect.
                m_achievements[i].GetComponent<Button>().navigation = buttonNavigation;
            }

            m_source.gameObject.SetActive(false);
            CheckCompletedAchievements();
        }

        public override void activate()
        {
            base.activate();

            CheckCompletedAchievements();

            // Names are reassigned on each activation, so a language change made while the menu
            // was closed shows up.
            for (int i = 0; i < StateMachineSingleton<AchievementsManager>.Instance.m_achievements.Count; i++)
            {
                m_achievements[i].m_text.text = StateMachineSingleton<AchievementsManager>.Instance.m_achievements[i].getName();
            }

            // Restores the details panel for the button that was selected when the menu was last
            // open.
            if (m_lastSelected != null)
            {
                int index = m_lastSelected.GetComponent<AchievementButton>().m_index;
                Achievement achievement = StateMachineSingleton<AchievementsManager>.Instance.m_achievements[index];
                m_oSelectedTitle.text = achievement.getName();
                m_oSelectedDetails.text = achievement.getDescription();
            }

            string currentLang = Localization.getCurrentLanguage();

            // Wrapping changes only on a transition. Entering jaJP or koKR sets NoWrap, leaving
            // them sets Normal, and staying in the same group keeps the current mode. On the first
            // activate the previous language is null, so only a jaJP or koKR start changes
            // anything.
            if (changeWrap(currentLang))
            {
                SetWrappingMode(TMPro.TextWrappingModes.NoWrap);
            }
            else if (normalWrap(currentLang))
            {
                SetWrappingMode(TMPro.TextWrappingModes.Normal);
            }

            m_sLastLangauge = currentLang;
        }

        private bool changeWrap(string sLang)
        {
            return (sLang == "jaJP" || sLang == "koKR") && (m_sLastLangauge != "jaJP" && m_sLastLangauge != "koKR");
        }

        private bool normalWrap(string sLang)
        {
            return (sLang != "jaJP" && sLang != "koKR") && (m_sLastLangauge == "jaJP" || m_sLastLangauge == "koKR");
        }

        private void SetWrappingMode(TMPro.TextWrappingModes eWrap)
        {
            for (int i = 0; i < m_achievements.Length; i++)
            {
                m_achievements[i].m_text.textWrappingMode = eWrap;
            }
        }

        /// <summary>
        /// Shows m_image for pending achievements and m_completedImage for completed ones, tints
        /// the label, and counts completions. With 3 of 10 completed, the total slider sits at 3 of
        /// max 10 and reads "3/10".
        /// </summary>
        public void CheckCompletedAchievements()
        {
            int completedCount = 0;
            for (int i = 0; i < StateMachineSingleton<AchievementsManager>.Instance.m_achievements.Count; i++)
            {
                Achievement achievement = StateMachineSingleton<AchievementsManager>.Instance.m_achievements[i];

                m_achievements[i].m_image.gameObject.SetActive(!achievement.isCompleted());

                m_achievements[i].m_completedImage.gameObject.SetActive(achievement.isCompleted());

                m_achievements[i].SetColor(achievement.isCompleted() ? m_oCompletedColor : m_oNonCompletedColor);

                completedCount += achievement.isCompleted() ? 1 : 0;
            }

            m_sliderTotal.minValue = 0;
            m_sliderTotal.maxValue = StateMachineSingleton<AchievementsManager>.Instance.m_achievements.Count;
            m_sliderTotal.value = completedCount;
            m_sliderTotalProgress.text = completedCount.ToString() + "/" + StateMachineSingleton<AchievementsManager>.Instance.m_achievements.Count.ToString();
        }

        public override void update()
        {
            if (m_menuCanvas.GetLastSelected() != m_lastSelected)
            {
                if (m_lastSelected != null)
                {
                    m_lastSelected?.GetComponent<AchievementButton>().SetHovered(false);
                }

                m_lastSelected = m_menuCanvas.GetLastSelected();
                AchievementButton achievementButton = m_lastSelected.GetComponent<AchievementButton>();
                achievementButton.SetHovered(true);
                int index = achievementButton.m_index;

                Achievement achievement = StateMachineSingleton<AchievementsManager>.Instance.m_achievements[index];
                m_oSelectedTitle.text = achievement.getName();
                m_oSelectedDetails.text = achievement.getDescription();

                // The progress slider is hidden for achievements without progress tracking.
                m_slider.gameObject.SetActive(achievement.hasProgress());
                if (achievement.hasProgress())
                {
                    m_slider.minValue = 0;
                    m_slider.maxValue = achievement.m_requirement;

                    int progress = achievement.getProgress();
                    // Progress past the requirement is clamped: 15 against a requirement of 10
                    // shows a full slider and "10/10".
                    progress = Math.Min(progress, achievement.m_requirement);
                    m_slider.value = progress;

                    m_sliderProgress.text = progress.ToString() + "/" + achievement.m_requirement.ToString();

                }
            }
        }
    }
}
