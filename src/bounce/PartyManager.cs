/*
 * Holds the party mode catalogue, draws a modifier for each match and forwards scoring hooks to
 * it. Awake keeps the unlocked elements and fills one UI tile per element, cloning the first tile
 * when more are needed. startMatch puts every unlocked, unbanned modifier missing from the
 * weighted box into it. calculatePartyModifier draws one entry, removes it and raises the weight
 * of those left behind. setPartyModifier sets the current element and modifier that the scoring,
 * tutorial and selection methods read, so it has to run before them.
 */
using RTLTMPro;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class PartyManager : SceneSingleton<PartyManager>
    {
        public ePartyModifier GetPartyModifier()
        {
            return m_oCurrentPartyElement.m_ePartyModifier;
        }

        public PartyElement GetPartyElement()
        {
            return m_oCurrentPartyElement;
        }

        /// <summary>
        /// When this is true, Awake removes the Dynamic3PointShape element before any tile is
        /// built.
        /// </summary>
        [SerializeField] private bool m_bDeactivateShapeMode = true;
        [SerializeField] private List<PartyElement> m_aoPartyElementsAll;
        private List<PartyElement> m_aoPartyElementsUnlocked;
        /// <summary>
        /// Weighted pool of modifier ids left to draw. Drawn entries are removed, and startMatch
        /// adds back any unlocked, unbanned modifier that is missing.
        /// </summary>
        private List<IntProbability> m_aoPartyBox = new List<IntProbability>();

        [SerializeField] private GameObject m_oCanvas = null;
        [SerializeField] private List<PartyElementUI> m_aoElementsUI = null;

        [SerializeField] private State m_oStateIdle = null;
        [SerializeField] private GameObject m_oTutorialRoot;
        [SerializeField] private Button m_oContinueButton;

        private PartyElement m_oCurrentPartyElement = null;
        private PartyModifier m_oCurrentPartyModifier = null;

        public PartyModifier PartyModifier { get { return m_oCurrentPartyModifier; } }

        /// <summary>
        /// Returns null when there is no current modifier or when its behavior is not enabled and
        /// running, whereas PartyModifier returns it either way.
        /// </summary>
        public PartyModifier EnabledPartyModifier
        {
            get
            {
                if (m_oCurrentPartyModifier == null || !m_oCurrentPartyModifier.isEnabledAndRunning())
                    return null;

                return m_oCurrentPartyModifier;

            }
        }

        public PartyElementUI GetPartyElementUI(int iIndex)
        {
            return m_aoElementsUI[iIndex];
        }

        public override void Awake()
        {
            base.Awake();

            if (m_bDeactivateShapeMode)
            {
                // If the element is absent, FirstOrDefault gives null and nothing is removed.
                var dynamic3PointShape = m_aoPartyElementsAll.FirstOrDefault(element => element.m_ePartyModifier == ePartyModifier.Dynamic3PointShape);
                m_aoPartyElementsAll.Remove(dynamic3PointShape);
            }

            createElements();
        }

        private void createElements()
        {
            m_aoPartyElementsUnlocked = m_aoPartyElementsAll.Where((oElement) => oElement.m_bUnlocked).ToList();

            for (int i = 0; i < m_aoPartyElementsUnlocked.Count; i++)
            {
                var oElement = m_aoPartyElementsUnlocked[i];

                // Tiles beyond those set up in the inspector are cloned from the first tile under
                // the same parent, so the list needs at least one tile. Surplus tiles are left as
                // they are.
                if (m_aoElementsUI.Count <= i)
                    m_aoElementsUI.Add(GameObject.Instantiate(m_aoElementsUI[0], m_aoElementsUI[0].transform.parent));

                var oElementUI = m_aoElementsUI[i].GetComponent<PartyElementUI>();

                oElementUI.m_ePartyModifier = oElement.m_ePartyModifier;

                oElementUI.m_oText.text = oElement.getName();
                oElementUI.m_oDescriptionText.text = oElement.getDescriptionName();
                oElementUI.m_oTextHighlighted.text = oElement.getName();
                oElementUI.m_oImage.sprite = oElement.m_oIcon;
            }
        }

        public void setVisible(bool _bValue)
        {
            m_oCanvas.SetActive(_bValue);

            if (_bValue)
            {
                for (int i = 0; i < m_aoElementsUI.Count; i++)
                {
                    var oElementUI = m_aoElementsUI[i];

                    // Looks up each tile's modifier in the full list and reloads its localized
                    // text every time the canvas is shown.
                    var oElement = m_aoPartyElementsAll.Find((oElement) => oElement.m_ePartyModifier == oElementUI.m_ePartyModifier);

                    oElementUI.m_oText.text = oElement.getName();
                    oElementUI.m_oDescriptionText.text = oElement.getDescriptionName();
                    oElementUI.m_oTextHighlighted.text = oElement.getName();
                }
            }
        }

        public bool isVisible()
        {
            return m_oCanvas.activeSelf;
        }

        public int getCount()
        {
            return m_aoElementsUI.Count;
        }

        public ePartyModifier getPartyElement(int _iIndex)
        {
            return m_aoElementsUI[_iIndex].m_ePartyModifier;
        }

        public int showPartyModifier(ePartyModifier _eModifier)
        {
            // Focuses the first tile with this modifier and returns its index. When no tile
            // matches, it returns 0 without focusing anything.
            for (int i = 0; i < m_aoElementsUI.Count; i++)
            {
                if (m_aoElementsUI[i].m_ePartyModifier == _eModifier)
                {
                    FENVERIXUtils.playEvents(m_aoElementsUI[i].m_oFocusEvents);
                    return i;
                }
            }

            return 0;
        }

        public void show(int _iIndex, bool bWithDescription = false)
        {
            for (int i = 0; i < m_aoElementsUI.Count; i++)
            {
                var oElementUI = m_aoElementsUI[i];

                var oElement = m_aoPartyElementsAll.Find((oElement) => oElement.m_ePartyModifier == oElementUI.m_ePartyModifier);

                oElementUI.m_oText.text = oElement.getName();
                oElementUI.m_oDescriptionText.text = oElement.getDescriptionName();
                oElementUI.m_oTextHighlighted.text = oElement.getName();

                if (i == _iIndex)
                {
                    FENVERIXUtils.playEvents(oElementUI.m_oFocusEvents);

                    if (bWithDescription)
                        oElementUI.m_oDescriptionPanel.gameObject.SetActive(true);
                }
                else
                {
                    FENVERIXUtils.playEvents(oElementUI.m_oUnfocusEvents);

                    if (bWithDescription)
                        oElementUI.m_oDescriptionPanel.gameObject.SetActive(false);
                }
            }

        }

        public void setPartyModeBanned(int _iIndex, bool _bValue)
        {
            m_aoElementsUI[_iIndex].m_oBanned.SetActive(_bValue);
        }

        public void showRandom()
        {
            int iRandom;

            // Rerolls until the chosen tile's modifier is not in the banned list, then focuses
            // that tile and unfocuses all the others.
            do
            {
                iRandom = RandomUtils.getRandomIndex(m_aoElementsUI);
            }
            while (SaveManager.saveData.m_aePartyModifiersBanned.Contains(m_aoElementsUI[iRandom].m_ePartyModifier));

            for (int i = 0; i < m_aoElementsUI.Count; i++)
            {
                if (i == iRandom)
                    FENVERIXUtils.playEvents(m_aoElementsUI[i].m_oFocusEvents);
                else
                    FENVERIXUtils.playEvents(m_aoElementsUI[i].m_oUnfocusEvents);
            }
        }

        public void showSelected()
        {
            for (int i = 0; i < m_aoElementsUI.Count; i++)
            {
                // Needs a current element. The tile with that element's modifier plays its select
                // events, and every other tile plays its unfocus events.
                if (m_aoElementsUI[i].m_ePartyModifier == m_oCurrentPartyElement.m_ePartyModifier)
                    FENVERIXUtils.playEvents(m_aoElementsUI[i].m_oSelectEvents);
                else
                    FENVERIXUtils.playEvents(m_aoElementsUI[i].m_oUnfocusEvents);
            }
        }

        public void showTutorial()
        {
            // Sends a PartyModeDescription signal and selects the continue button before showing
            // the tutorial root and the current element's tutorial; hideTutorial hides both.
            SignalBus.AbstractFire(new PartyModeDescription(m_oCurrentPartyElement.m_ePartyModifier));

            m_oContinueButton.Select();

            m_oTutorialRoot.SetActive(true);
            m_oCurrentPartyElement.m_oTutorial.SetActive(true);
        }

        public void hideTutorial()
        {
            m_oTutorialRoot.SetActive(false);
            m_oCurrentPartyElement.m_oTutorial.SetActive(false);
        }

        public void startMatch()
        {
            // Switches to the idle state and hides the party icon before the box is filled.
            setCurrentModifierEnabled(false);

            for (int i = 0; i < m_aoPartyElementsUnlocked.Count; i++)
            {
                int iPartyModifier = (int)m_aoPartyElementsUnlocked[i].m_ePartyModifier;

                // Modifiers already in the box are skipped, so repeated calls neither add
                // duplicates nor reset raised weights. New entries start at weight 1.
                bool bAlreadyInBox = m_aoPartyBox.Where((oElement) => oElement.m_oThing == iPartyModifier).Count() > 0;

                if (!SaveManager.saveData.m_aePartyModifiersBanned.Contains(m_aoPartyElementsUnlocked[i].m_ePartyModifier) && !bAlreadyInBox)
                {
                    IntProbability oTemp = new IntProbability();

                    oTemp.m_oThing = iPartyModifier;
                    oTemp.m_fWeight = 1;

                    m_aoPartyBox.Add(oTemp);
                }
            }
        }

        public void setPartyModifier(ePartyModifier _ePartyModifier)
        {
            // First throws if the modifier is not among the unlocked elements. The modifier
            // component is taken from the element's State object.
            m_oCurrentPartyElement = m_aoPartyElementsUnlocked.First((oElement) => oElement.m_ePartyModifier == _ePartyModifier);
            m_oCurrentPartyModifier = m_oCurrentPartyElement.m_oState.GetComponent<PartyModifier>();
        }

        public void calculatePartyModifier()
        {
            // Drops entries that were banned after they were added, walking backwards so that
            // RemoveAt does not skip items.
            for (int i = m_aoPartyBox.Count - 1; i >= 0; i--)
            {
                if (SaveManager.saveData.m_aePartyModifiersBanned.Contains((ePartyModifier)m_aoPartyBox[i].m_oThing))
                    m_aoPartyBox.RemoveAt(i);
            }

            // An empty box is refilled through startMatch, which also switches to the idle state.
            if (m_aoPartyBox.Count == 0)
            {
                startMatch();
            }

            // After normalizing, one entry is drawn, set as current and removed. Each remaining
            // weight then gains 1, so entries passed over several times gain weight against new
            // entries, which start at 1.
            ProbabilityThingHelper.normalizeProbabilities(m_aoPartyBox);
            IntProbability oIntProbability = ProbabilityThingHelper.getRandom(m_aoPartyBox);
            setPartyModifier((ePartyModifier)oIntProbability.m_oThing);
            m_aoPartyBox.Remove(oIntProbability);

            for (int i = 0; i < m_aoPartyBox.Count; i++)
                m_aoPartyBox[i].m_fWeight++;
        }

        public void setCurrentModifierEnabled(bool _bValue)
        {
            if (_bValue)
            {
                // Enabling changes to the element's State and shows its icon in the game UI;
                // disabling changes to the idle state and hides the icon.
                m_oCurrentPartyElement.m_oState.changeToMe(false);

                SceneSingleton<InGameUI>.Instance.showPartyIcon(true, m_oCurrentPartyElement.m_oIcon);
            }
            else
            {
                m_oStateIdle.changeToMe(false);

                SceneSingleton<InGameUI>.Instance.showPartyIcon(false);
            }
        }

        public int calculatePoints(int _iPoints, PlayerEntity _oPlayer)
        {
            // This and the scoring hooks below need a current modifier from setPartyModifier.
            return m_oCurrentPartyModifier.calculatePoints(_iPoints, _oPlayer);
        }

        public int getBonus(Vector3 _v3ShotPosition)
        {
            return m_oCurrentPartyModifier.getBonus(_v3ShotPosition);
        }


        public void scored(PlayerEntity _oPlayer)
        {
            m_oCurrentPartyModifier.scored(_oPlayer);
        }

        public void failed(PlayerEntity _oPlayer)
        {
            m_oCurrentPartyModifier.failed(_oPlayer);
        }

        public PartyElement getPartyElement(ePartyModifier _eModifier)
        {
            return m_aoPartyElementsUnlocked.Find((oModifier) => oModifier.m_ePartyModifier == _eModifier);
        }

        public bool isFolded(bool _bRightHoop)
        {
            // Only the FoldingRim mode can report a folded hoop, and the component is fetched only
            // in that mode; every other mode returns false.
            return GetPartyModifier() == ePartyModifier.FoldingRim && GetPartyElement().m_oState.GetComponent<FoldingRim>().isFolded(_bRightHoop);
        }
    }
}
