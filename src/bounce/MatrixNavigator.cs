/*
 * Keeps a list of INavigable elements, gives each a 3×3 neighbour matrix, and moves a single
 * hovered element through them. The setup methods fill the list and matrices, and the With...
 * methods adjust neighbours or pick the start; each returns this for chaining. Navigate,
 * NavigateTo, NavigateRandom and SetNavigableWithID replace the current element and toggle Hovered
 * on the old and new ones. A current element must be set, for example by WithFirstSelected, before
 * Navigate or NavigateTo runs, since both call Hovered on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    public class MatrixNavigator
    {
        private List<INavigable> m_aoNavegables = new List<INavigable>();
        private INavigable m_oCurrentNavigable;
        /// <summary>
        /// Set only by Navigate, and only when a move actually changed the current element.
        /// </summary>
        public INavigable m_oLastNavigable = null;
        /// <summary>
        /// Checked only by Navigate and NavigateTo; the other methods still change the current
        /// element while it is false.
        /// </summary>
        public bool m_bCanNavigate = true;

        public List<INavigable> Navegables
        {
            get { return m_aoNavegables; }
            set { m_aoNavegables = value; }
        }

        public INavigable currentNavigable
        {
            get { return m_oCurrentNavigable; }
            set { m_oCurrentNavigable = value; }
        }

        public void UpdateMatrixNavigation()
        {
            // Directions are row and column slots of the neighbour matrix: (1,2) right, (1,0)
            // left, (0,1) up, (2,1) down, the slots SetUpNormalMatrix fills. The else-if chain
            // handles at most one direction per call.
            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIRight"))
            {
                Navigate(new Vector2(1, 2));
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UILeft"))
            {
                Navigate(new Vector2(1, 0));
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIUp"))
            {
                Navigate(new Vector2(0, 1));
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIDown"))
            {
                Navigate(new Vector2(2, 1));
            }
        }

        public void Navigate(Vector2 pos, bool bRightPlayer = true)
        {
            if (!m_bCanNavigate)
                return;

            // If the current element returns itself, nothing is re-hovered and m_oLastNavigable is
            // kept.
            var last = m_oCurrentNavigable;
            m_oCurrentNavigable = m_oCurrentNavigable.Navigate(pos, bRightPlayer);
            if (last != m_oCurrentNavigable)
            {
                m_oLastNavigable = last;
                last.Hovered(false, bRightPlayer);
                m_oCurrentNavigable.Hovered(true, bRightPlayer);
            }
        }
        public int getNavigableIndex(INavigable oNavigable)
        {
            return m_aoNavegables.IndexOf(oNavigable);
        }

        public void NavigateTo(INavigable oNavigable, bool bRightPlayer = true)
        {
            if (!m_bCanNavigate)
                return;
            
            // Unlike Navigate, the hover swap runs even when oNavigable is already current, and
            // m_oLastNavigable is not updated.
            var last = m_oCurrentNavigable;
            m_oCurrentNavigable = oNavigable;
            last.Hovered(false, bRightPlayer);
            m_oCurrentNavigable.Hovered(true, bRightPlayer);
        }

        /// <summary>
        /// Copies the matrices of elements min to max inclusive, skipping indices past the end, so
        /// the result is compact and matches SetSavedMatrixRange called with the same min and max.
        /// </summary>
        public List<INavigable[,]> SaveMatrixRangeNavigation(int min, int max)
        {
            List<INavigable[,]> aoSavedStates = new List<INavigable[,]>();
            for (int i = min; i <= max; i++)
            {
                if (i < m_aoNavegables.Count)
                {
                    var rows = m_aoNavegables[i].m_aoNeighbors.GetLength(0);
                    var cols = m_aoNavegables[i].m_aoNeighbors.GetLength(1);
                    var newNeighbors = new INavigable[rows, cols];
                    // Array.Copy treats both 2D arrays as flat, so with equal dimensions each cell
                    // keeps its row and column; the array is new but the INavigable references are
                    // shared.
                    Array.Copy(m_aoNavegables[i].m_aoNeighbors, newNeighbors,
                        m_aoNavegables[i].m_aoNeighbors.Length);
                    aoSavedStates.Add(newNeighbors);
                }
            }

            return aoSavedStates;
        }

        public void SetSavedMatrixRange(List<INavigable[,]> oSavedStates, int min, int max)
        {
            // j advances apart from i because indices beyond the list were left out when saving,
            // so entry j belongs to the j-th index that exists.
            int j = 0;
            for (int i = min; i <= max; i++)
            {
                if (i < m_aoNavegables.Count)
                {
                    m_aoNavegables[i].SetNeighbors(oSavedStates[j]);
                    j++;
                }
            }
        }

        public int GetNavigableID()
        {
            // Returns the hovered team's unique id, or logs an error and returns 0 when the
            // current element is not a team element.
            if (m_oCurrentNavigable is SelectTeamElement)
            {
                return (m_oCurrentNavigable as SelectTeamElement).m_oTeam.m_iTeamUniqueId;
            }
            else
            {
                DebugManager.logError("Elemento navegable no es un SelectTeamElement, no se puede devolver un ID",
                    eLogFlags.TALREFEN);
                return 0;
            }
        }

        public MatrixNavigator SetNavigableWithID(int iTeamUniqueId)
        {
            // ToList forces the cast, so an element that is not a SelectTeamElement makes it
            // throw; when no team has the id, the first element is used.
            var teamSelect = Navegables.Cast<SelectTeamElement>().ToList();
            INavigable oGetterNavigable = teamSelect.FirstOrDefault(oElement => oElement.m_oTeam.m_iTeamUniqueId == iTeamUniqueId) ?? teamSelect[0];
            
            m_oCurrentNavigable.Hovered(false);
            m_oCurrentNavigable = oGetterNavigable.Hovered();
            return this;
        }

        public MatrixNavigator SetUpNormalMatrix(List<INavigable> aoNavegables, int iColumns)
        {
            m_aoNavegables = aoNavegables;

            foreach (var oNavigable in aoNavegables)
            {
                // Example with 32 elements and 8 columns, index 3: up (3−8+32)%32 = 27, down 11,
                // left 2, right 4. Index 0 gets left 31 and index 31 gets right 0, so every
                // direction wraps. Adding Count keeps the value non-negative before %. IndexOf
                // returns the first occurrence, and corner cells stay null.
                var index = Navegables.IndexOf(oNavigable);
                INavigable[,] aoMatrix = new INavigable[3, 3];
                aoMatrix[1, 1] = oNavigable;
                aoMatrix[0, 1] = aoNavegables[(index - iColumns + aoNavegables.Count) % aoNavegables.Count];
                aoMatrix[2, 1] = aoNavegables[(index + iColumns + aoNavegables.Count) % aoNavegables.Count];
                aoMatrix[1, 0] = aoNavegables[(index - 1 + aoNavegables.Count) % aoNavegables.Count];
                aoMatrix[1, 2] = aoNavegables[(index + 1 + aoNavegables.Count) % aoNavegables.Count];

                oNavigable.m_bCanHover = true;
                oNavigable.SetNeighbors(aoMatrix);
            }

            return this;
        }

        /// <summary>
        /// Fills only the up and down slots, as a wrapping vertical list: the first element's up is
        /// the last, the last element's down is the first. m_bCanHover is left unchanged and the
        /// centre slot stays null.
        /// </summary>
        public MatrixNavigator setUpLinearMatrix(List<INavigable> aoNavegables)
        {
            m_aoNavegables = aoNavegables;

            for (int i = 0; i < aoNavegables.Count; i++)
            {
                INavigable oNavigable = aoNavegables[i];
                INavigable[,] aoMatrix = new INavigable[3, 3];
                if (i == aoNavegables.Count - 1)
                {
                    aoMatrix[0, 1] = aoNavegables[i - 1];
                    aoMatrix[2, 1] = aoNavegables[0];
                }
                else if (i == 0)
                {
                    aoMatrix[0, 1] = aoNavegables[aoNavegables.Count - 1];
                    aoMatrix[2, 1] = aoNavegables[i + 1];
                }
                else
                {
                    aoMatrix[0, 1] = aoNavegables[i - 1];
                    aoMatrix[2, 1] = aoNavegables[i + 1];
                }

                oNavigable.SetNeighbors(aoMatrix);
            }

            return this;
        }

        public MatrixNavigator SetUpAllHoveredEvents(Action<INavigable, bool, bool> onHoveredAction)
        {
            // Each call subscribes again, so a second call makes the action run twice per hover;
            // elements added to the list later are not subscribed.
            m_aoNavegables.ForEach(oNavigable => oNavigable.OnHovered += onHoveredAction);
            return this;
        }

        public MatrixNavigator SetUpBySplitedLists(List<INavigable> aoLeftMatrix, List<INavigable> aoRightMatrix,
                                                   int iSplits, int iColumns)
        {
            // Both lists are cut into chunks of iSplits and interleaved, right chunk first.
            // Example: two lists of 16, iSplits 4, iColumns 8 give 32 elements, each row holding 4
            // right then 4 left elements.
            IEnumerable<List<INavigable>> aoRigtChuncs = SplitList(aoRightMatrix, iSplits);
            IEnumerable<List<INavigable>> aoLeftChuncs = SplitList(aoLeftMatrix, iSplits);
            var aoRigtChuncsArray = aoRigtChuncs as List<INavigable>[] ?? aoRigtChuncs.ToArray();
            var aoLeftChuncsArray = aoLeftChuncs as List<INavigable>[] ?? aoLeftChuncs.ToArray();
            List<INavigable> SortedList = new List<INavigable>();
            // The loop runs over the right-hand chunk count; the left list needs at least as many
            // chunks, and extra left chunks are not included.
            for (int i = 0; i < aoRigtChuncsArray.Count(); i++)
            {
                var oLeftConference = aoLeftChuncsArray.ElementAt(i);
                var oRightConference = aoRigtChuncsArray.ElementAt(i);
                for (int j = 0; j < oRightConference.Count(); j++)
                {
                    SortedList.Add(oRightConference.ElementAt(j));
                }

                for (int j = 0; j < oLeftConference.Count(); j++)
                {
                    SortedList.Add(oLeftConference.ElementAt(j));
                }
            }

            return SetUpNormalMatrix(SortedList, iColumns);
        }

        public Action<INavigable> CreateModifyNeighborsAction(int row, int col, INavigable replacement)
        {
            // The action builds a new array instead of editing in place, so other holders of the
            // old array, such as copies saved by SaveMatrixRangeNavigation, keep their values.
            return t =>
            {
                var originalArray = t.m_aoNeighbors;
                var newArray = new INavigable[originalArray.GetLength(0), originalArray.GetLength(1)];
                for (int i = 0; i < originalArray.GetLength(0); i++)
                {
                    for (int j = 0; j < originalArray.GetLength(1); j++)
                    {
                        newArray[i, j] = originalArray[i, j];
                    }
                }

                newArray[row, col] = replacement;
                t.m_aoNeighbors = newArray;
            };
        }

        public MatrixNavigator ChangeNavigation()
        {
            return this;
        }

        private IEnumerable<List<INavigable>> SplitList(List<INavigable> bigList, int nSize = 3)
        {
            // Chunks are produced lazily and the last may be shorter: 10 elements with nSize 4
            // give 4, 4 and 2.
            for (var i = 0; i < bigList.Count; i += nSize)
            {
                yield return bigList.GetRange(i, Math.Min(nSize, bigList.Count - i));
            }
        }

        public MatrixNavigator resetNavigation()
        {
            // The current element and the neighbour matrices are not changed.
            foreach (var oNavigable in m_aoNavegables)
            {
                oNavigable.m_bCanHover = true;
                oNavigable.m_bIsPressed = false;
            }

            return this;
        }

        public MatrixNavigator WithFirstSelected(int iIndex = 0)
        {
            currentNavigable = m_aoNavegables[iIndex];
            currentNavigable.Hovered();
            return this;
        }

        public MatrixNavigator WithSpecialCases(Dictionary<int, Action<INavigable>> aoSpecialCases)
        {
            for (int i = 0; i < m_aoNavegables.Count; i++)
            {
                // Keys are list indices; a key with no element at that index has no effect.
                if (aoSpecialCases.TryGetValue(i, out Action<INavigable> action))
                {
                    var navigableWithAnAction = m_aoNavegables[i];
                    action.Invoke(navigableWithAnAction);
                }
            }

            return this;
        }

        public MatrixNavigator WithSpecialListCases(List<(int start, int end, Action<INavigable> action)>
                                                        aoSpecialListCases)
        {
            foreach (var (start, end, action) in aoSpecialListCases)
            {
                // Both ends are inclusive; indices at or past the list length are skipped.
                for (int i = start; i <= end; i++)
                {
                    if (i < m_aoNavegables.Count)
                    {
                        action.Invoke(m_aoNavegables[i]);
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Loops until it draws an element other than the current one. With a single element that
        /// is the current one, it keeps that element.
        /// </summary>
        public INavigable NavigateRandom()
        {
            if (m_oCurrentNavigable != null)
            {
                m_oCurrentNavigable.Hovered(false);
            }

            INavigable navigable = null;
            do
            {
                // The integer overload of Random.Range excludes its upper bound, so any index from
                // 0 to Count−1 can be drawn.
                navigable = m_aoNavegables[UnityEngine.Random.Range(0, m_aoNavegables.Count)];
            } while (m_oCurrentNavigable == navigable && m_aoNavegables.Any(o => o != m_oCurrentNavigable));

            m_oCurrentNavigable = navigable;
            navigable.Hovered();

            return navigable;
        }
    }
}
