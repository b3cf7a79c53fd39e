/*
 * Owns the list of unlockable rewards, grants them and plays their reveal. Unlock state is kept in
 * save data lists (unlocked IDs, IDs still to be seen, and achievement IDs waiting to be granted)
 * and mirrored into each Unlockable's m_bUnlocked; every grant path writes both and then saves.
 * Only entries with m_bEnabled set take part, through a cached filtered list. The reveal runs
 * through three states: showUnlockables fills a queue and enters m_oNew, showNext writes the head
 * entry into the UI, and update waits for m_oIdle before moving on to m_oShow or finishing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using RTLTMPro;
using System.Linq;

namespace bounce
{
    public class UnlockablesManager : StateMachineSingleton<UnlockablesManager>
    {
        [SerializeField]
        private List<Unlockable> m_aoUnlockables = new List<Unlockable>();
        /// <summary>
        /// Cache of the enabled entries, filled lazily by getUnlockablesEnabled.
        /// </summary>
        private List<Unlockable> m_aoUnlockablesEnabled = new List<Unlockable>();

        [SerializeField]
        private State m_oIdle;
        [SerializeField]
        private State m_oNew;
        [SerializeField]
        private State m_oShow;

        [SerializeField]
        private RTLTextMeshPro m_oTextTop;
        [SerializeField]
        private RTLTextMeshPro m_oTextBottom;
        [SerializeField]
        private GameObject m_oTextBottomBG;
        [SerializeField]
        private Image m_oImage;
        [SerializeField]
        private Transform m_oParent;
        [SerializeField]
        private Material m_oSleeveMaterial;

        /// <summary>
        /// Holds entries not yet revealed; m_bShowing stays true from showUnlockables until update
        /// finds this queue empty while idle.
        /// </summary>
        private List<Unlockable> m_aoQueue = new List<Unlockable>();
        private bool m_bShowing;

        /// <summary>
        /// Object spawned for the current reveal, which update destroys.
        /// </summary>
        private GameObject m_oObject;

        public override void Awake()
        {
            base.Awake();
            // m_bUnlocked is not saved: it is rebuilt from the save each time it is loaded.
            SceneSingleton<SaveManager>.Instance.m_onLoadDone.AddListener(loadUnlocks);
        }

        void Start()
        {
            // Registers unlockAll as a cheat under the name Action4.
            SceneSingleton<CheatManager>.Instance.addCheat("Action4", unlockAll);
        }

        private List<Unlockable> getUnlockablesEnabled ()
        {
            // Rebuilt only while the cache is empty, so if no entry is enabled the filter runs
            // again on every call, and enabling entries later doesn't refresh a filled cache.
            if (m_aoUnlockablesEnabled.Count == 0)
            {
                m_aoUnlockablesEnabled = m_aoUnlockables.Where(o => o.m_bEnabled).ToList();
            }
            return m_aoUnlockablesEnabled;
        }

        public int getUnlockableCount()
        {
            return getUnlockablesEnabled().Count();
        }

        public List<string> getAllUnlockablesIDs()
        {
            List<string> aoIDs = new List<string>();

            // Starts with an empty-string entry, so an ID's position here is its enabled index
            // plus one, and the count is the enabled count plus one.
            aoIDs.Add("");

            for (int c = 0; c < getUnlockablesEnabled().Count; c++)
            {
                aoIDs.Add(getUnlockablesEnabled()[c].m_sID);
            }

            return aoIDs;
        }

        public List<Unlockable> getUnlockables(eUnlockedItem _oType, bool? bUnlocked = null)
        {
            // null returns every enabled entry of that item type; true or false also filters on
            // m_bUnlocked, so false lists the still-locked ones.
            if(bUnlocked == null)
            {
                return getUnlockablesEnabled().Where(oUnlockable => oUnlockable.m_eItem == _oType).ToList();
            }
            else
            {
                return getUnlockablesEnabled().Where(oUnlockable => (oUnlockable.m_eItem == _oType) && (oUnlockable.m_bUnlocked == (bool)bUnlocked)).ToList();
            }
            
        }

        public void loadUnlocks()
        {
            // Only sets flags to true and never clears them; every saved ID must match an enabled
            // entry, because First throws when nothing matches.
            foreach (string sID in SaveManager.saveData.m_aoUnlockedUnlockables)
            {
                Unlockable oUnlockable = getUnlockablesEnabled().Where(o => o.m_sID.Equals(sID)).First();
                oUnlockable.m_bUnlocked = true;
            }
        }

        public List<Unlockable> matchWon (int _iTeamID)
        {
            List<Unlockable> aoUnlockablesList = new List<Unlockable>();

            // Team IDs may be negative; their absolute value minus one picks the win counter, so
            // -3 and 3 both use slot 2. The counter is raised before the check, so this win
            // counts.
            int iAbsID = Mathf.Abs(_iTeamID);

            SaveManager.saveData.m_aoWinsByTeam[iAbsID-1]++;
            int iWins = SaveManager.saveData.m_aoWinsByTeam[iAbsID-1];

            // Picks TEAM_WIN entries for the signed team ID whose win threshold is now reached and
            // that are not yet unlocked; for example, at 2 wins, entries needing 1 and 2 wins both
            // qualify unless granted earlier.
            aoUnlockablesList = getUnlockablesEnabled().Where(oUnlockable =>
                (oUnlockable.m_eUnlockType == eUnlockType.TEAM_WIN) && (oUnlockable.m_iTeamId == _iTeamID)
                && (iWins >= oUnlockable.m_iNumWin)
                && (!SaveManager.saveData.m_aoUnlockedUnlockables.Contains(oUnlockable.m_sID))
                ).ToList();

            for (int i = 0; i < aoUnlockablesList.Count; i++)
            {
                aoUnlockablesList[i].m_bUnlocked = true;
                SaveManager.saveData.m_aoUnlockedUnlockables.Add(aoUnlockablesList[i].m_sID);
                SaveManager.saveData.m_aoUnlocksToBeSeen.Add(aoUnlockablesList[i].m_sID);
            }

            // Saves only when something was granted.
            if (aoUnlockablesList.Count > 0)
            {
                SaveManager.save();
            }

            return aoUnlockablesList;
        }

        public void achievementUnlocked(int _iID)
        {
            // Only parks the ID in the pending-achievement list, and giveAchievementUnlockable
            // grants the reward later; nothing happens when no enabled achievement entry has this
            // ID.
            Unlockable oUnlockable = getUnlockablesEnabled().Find(o =>
                o.m_eUnlockType == eUnlockType.ACHIEVEMENT && o.m_iAchievementId == _iID
            );
            
            if(oUnlockable != null)
            {
                SaveManager.saveData.m_aoUnlockedAchievements.Add(oUnlockable.m_sID);
                SaveManager.save();
            }
        }

        public Unlockable giveAchievementUnlockable(string _sID)
        {
            // Moves a pending ID to the unlocked and to-be-seen lists and marks the entry; an ID
            // that is not pending returns null and saves nothing.
            if (SaveManager.saveData.m_aoUnlockedAchievements.Contains(_sID))
            {
                SaveManager.saveData.m_aoUnlockedAchievements.Remove(_sID);
                SaveManager.saveData.m_aoUnlockedUnlockables.Add(_sID);
                SaveManager.saveData.m_aoUnlocksToBeSeen.Add(_sID);

                Unlockable oUnlockable = getUnlockablesEnabled().Find(o =>
                    o.m_sID.Equals(_sID)
                );

                oUnlockable.m_bUnlocked = true;

                SaveManager.save();
                return oUnlockable;
            }
            else return null;
        }

        public List<Unlockable> giveProgressUnlockables()
        {
            // Still-locked EVENT entries are granted once their prize ID appears among the
            // progress prizes won.
            List<Unlockable> aoUnlockables = getUnlockablesEnabled().Where(o => !o.m_bUnlocked && o.m_eUnlockType == eUnlockType.EVENT).ToList();

            List<Unlockable> aoUnlockablesGiven = new List<Unlockable>();

            foreach(Unlockable oUnlockable in aoUnlockables)
            {
                if(SaveManager.saveData.m_asProgressPrizesWon.Contains(oUnlockable.m_sPrizeId))
                {
                    SaveManager.saveData.m_aoUnlockedUnlockables.Add(oUnlockable.m_sID);
                    SaveManager.saveData.m_aoUnlocksToBeSeen.Add(oUnlockable.m_sID);
                    oUnlockable.m_bUnlocked = true;
                    aoUnlockablesGiven.Add(oUnlockable);
                }
            }

            if (aoUnlockablesGiven.Count > 0) SaveManager.save();

            return aoUnlockablesGiven;
        }

        public Unlockable calculateRandomUnlockable()
        {
            // Picks one still-locked RANDOM entry; with none left, it returns null and saves
            // nothing.
            List<Unlockable> aoAllRandoms = getUnlockablesEnabled().Where(o => o.m_eUnlockType == eUnlockType.RANDOM && !o.m_bUnlocked).ToList();
            Unlockable oUnlockable = !Utils.isNullOrEmpty(aoAllRandoms) ? RandomUtils.getRandomElement(aoAllRandoms) : null;
            if (oUnlockable != null)
            {
                oUnlockable.m_bUnlocked = true;
                SaveManager.saveData.m_aoUnlockedUnlockables.Add(oUnlockable.m_sID);
                SaveManager.saveData.m_aoUnlocksToBeSeen.Add(oUnlockable.m_sID);
                SaveManager.save();
            }

            return oUnlockable;
        }

        public bool isIdle()
        {
            return m_oIdle.enabled;
        }

        public bool isFinished()
        {
            // Finished needs the idle state, an empty queue and the showing flag cleared; isIdle
            // alone can be true between reveals.
            return m_oIdle.enabled && m_aoQueue.Count == 0 && !m_bShowing;
        }

        public void showUnlockables(List<Unlockable> _aoUnlockables)
        {
            // Replaces any queue left from an earlier call rather than appending to it.
            m_aoQueue.Clear();
            m_aoQueue.AddRange(_aoUnlockables);
            m_oNew.changeToMe();
            m_bShowing = true;
        }

        public void showNext()
        {
            if(m_aoQueue.Count > 0)
            {
                Unlockable oNext = m_aoQueue[0];

                m_oTextTop.text = oNext.getHowTo();
                m_oTextBottom.text = oNext.getName();

                // The name background is hidden when the localized name is null or empty.
                m_oTextBottomBG.SetActive(!Utils.isNullOrEmpty(oNext.getName()));

                // Sleeve items draw with the sleeve material; other items clear the material.
                m_oImage.material = oNext.m_eItem == eUnlockedItem.SLEEVE ? m_oSleeveMaterial : null;
                m_oImage.gameObject.SetActive(oNext.m_bIcoOrObj);
                m_oParent.gameObject.SetActive(!oNext.m_bIcoOrObj);

                if (oNext.m_bIcoOrObj)
                {
                    m_oImage.sprite = oNext.getIcon();
                }
                else
                {
                    // Kept in m_oObject so update can destroy it before the next reveal.
                    m_oObject = Instantiate(oNext.m_oGameObject, m_oParent);
                }
                    
                // The head is removed only after its UI is filled, so an empty queue means nothing
                // is left to reveal.
                m_aoQueue.RemoveAt(0);
            }
        }

        public override void update()
        {
            base.update();

            // Each time the state machine is back in m_oIdle during a reveal, the spawned object
            // is removed; then the next entry goes to m_oShow, or the reveal ends.
            if(m_bShowing && isIdle())
            {
                if(m_oObject != null)
                {
                    Destroy(m_oObject);
                    m_oObject = null;
                }
                
                if(m_aoQueue.Count > 0)
                {
                    m_oShow.changeToMe();
                }
                else
                {
                    m_bShowing = false;
                }
            }
        }

        public bool checkUnlockables()
        {
            if (SaveManager.saveData.m_aoUnlockedAchievements.Count > 0) {

                List<Unlockable> aoNewUnlocks = new List<Unlockable>();

                // The loop ends because each giveAchievementUnlockable call removes the head ID
                // from the pending list.
                while (SaveManager.saveData.m_aoUnlockedAchievements.Count > 0)
                {
                    aoNewUnlocks.Add(StateMachineSingleton<UnlockablesManager>.Instance.giveAchievementUnlockable(SaveManager.saveData.m_aoUnlockedAchievements[0]));
                }

                // Every pending achievement is revealed in one batch.
                this.showUnlockables(aoNewUnlocks);

                return true;

            }

            return false;
        }

        public bool isShowing()
        {
            return m_bShowing;
        }

        public void unlockAll()
        {
            // Marks every enabled entry unlocked, and addIfNotContains keeps both save lists free
            // of duplicates; then AvatarResources.onLoadDone runs before saving.
            List < Unlockable> aoAllUnlockables = getUnlockablesEnabled();

            for(int i = 0; i< aoAllUnlockables.Count; i++)
            {
                aoAllUnlockables[i].m_bUnlocked = true;
                Utils.addIfNotContains(SaveManager.saveData.m_aoUnlockedUnlockables, aoAllUnlockables[i].m_sID);
                Utils.addIfNotContains(SaveManager.saveData.m_aoUnlocksToBeSeen, aoAllUnlockables[i].m_sID);
            }

            SceneSingleton<AvatarResources>.Instance.onLoadDone();

            SaveManager.save();
        }
    }
}
