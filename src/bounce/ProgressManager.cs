/*
 * Tracks progress counters and the prizes unlocked by reaching their thresholds. Awake indexes the
 * inspector lists by id and waits for the save load, which restores counts and won flags. After
 * that, each addStat adds to a counter, marks newly reached prizes as won in the save data and
 * writes the save. A source-code enum of the stat ids is generated on validation for the typed
 * addStat overload.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

namespace bounce
{
    [Serializable]
    public class ProgressPrize
    {
        public string m_sPrizeId;
        /// <summary>
        /// Not serialized; it is restored from the saved list of won prize ids in loadStats.
        /// </summary>
        [NonSerialized]
        public bool m_bWon;
        public string m_sStatId;
        public int m_iStatCount;
        public string m_sNameCategory;
        public string m_sNameKey;

        private List<string> getStatIds()
        {
            return SceneSingleton<ProgressManager>.Instance.getStatIds();
        }

        public string getName()
        {
            return Localization.getTranslation(m_sNameCategory, m_sNameKey);
        }
    }

    [Serializable]
    public class ProgressStat
    {
        public string m_sStatId;
        /// <summary>
        /// Not serialized; the runtime count is restored from the save data and written back by
        /// saveStats.
        /// </summary>
        [NonSerialized]
        public int m_iCount;

        private bool isRunning()
        {
            return Application.isPlaying;
        }
    }

    public class ProgressManager : SceneSingleton<ProgressManager>
    {
        public List<ProgressStat> m_aoStats = new List<ProgressStat>();

        public List<ProgressPrize> m_aoPrizes = new List<ProgressPrize>();
        [NonSerialized]
        public Dictionary<string, ProgressStat> m_dStats = new Dictionary<string, ProgressStat>();

        [NonSerialized]
        public Dictionary<string, ProgressPrize> m_dPrizes = new Dictionary<string, ProgressPrize>();

        public override void Awake()
        {
            base.Awake();

            for (int i = 0; i < m_aoStats.Count; i++)
            {
                // Indexes the lists by id. With duplicate ids, the later entry replaces the
                // earlier one in the dictionary.
                m_dStats[m_aoStats[i].m_sStatId] = m_aoStats[i];
            }

            for (int i = 0; i < m_aoPrizes.Count; i++)
            {
                m_dPrizes[m_aoPrizes[i].m_sPrizeId] = m_aoPrizes[i];
            }

            // Counts can only be restored after the save data has loaded, so loading waits for
            // this event.
            SceneSingleton<SaveManager>.Instance.m_onLoadDone.AddListener(loadStats);
        }

        public void addStat(string _sStatId, int _iCount)
        {
            // Each call adds, checks prizes and writes the save, so the save reflects the counter
            // straight away.
            var stat = m_aoStats.Find(oStat => oStat.m_sStatId.Equals(_sStatId));
            stat.m_iCount += _iCount;
            checkPrizes(_sStatId);
            saveStats();
        }

        public void addStat(ProgressStatEnum _oEnum, int _iCount)
        {
            // The enum member's name is used as the stat id, so the generated enum must match
            // m_aoStats.
            var sStatKey = Enum.GetName(typeof(ProgressStatEnum), _oEnum);
            addStat(sStatKey, _iCount);
        }

        private void checkPrizes(string _sStatId)
        {
            foreach (var prize in m_aoPrizes)
            {
                // A prize threshold of 10 with a count going from 9 to 11 marks the prize won.
                // Later calls skip it because m_bWon is already set, and the saved list only gets
                // the id once.
                if (!prize.m_bWon && prize.m_sStatId.Equals(_sStatId) && m_dStats[_sStatId].m_iCount >= prize.m_iStatCount)
                {
                    prize.m_bWon = true;
                    Utils.addIfNotContains(SaveManager.saveData.m_asProgressPrizesWon, prize.m_sPrizeId);
                }
            }
        }

        public string getPrizeName(string _sPrizeId)
        {
            return m_aoPrizes.Find(oPrize=> oPrize.m_sPrizeId == _sPrizeId).getName();
        }

        private void loadStats()
        {
            foreach (var stat in SaveManager.saveData.m_dProgressStats.Keys)
            {
                // Every saved key must exist in m_dStats, since the indexer throws on an unknown
                // id.
                m_dStats[stat].m_iCount = SaveManager.saveData.m_dProgressStats[stat];
            }

            foreach (var sPrize in SaveManager.saveData.m_asProgressPrizesWon)
            {
                m_aoPrizes.Find(oPrize => oPrize.m_sPrizeId.Equals(sPrize)).m_bWon = true;
            }

            // The listener removes itself, so a later load event does not overwrite the counts
            // again.
            SceneSingleton<SaveManager>.Instance.m_onLoadDone.RemoveListener(loadStats);
        }

        private void saveStats()
        {
            foreach (var stat in m_dStats.Keys)
            {
                SaveManager.saveData.m_dProgressStats[stat] = m_dStats[stat].m_iCount;
            }

            SaveManager.save();
        }

        public List<string> getStatIds()
        {
            var res = new List<string>();

            for (int i = 0; i < m_aoStats.Count; i++)
            {
                res.Add(m_aoStats[i].m_sStatId);
            }

            return res;
        }

        public List<string> getPrizeIds()
        {
            var res = new List<string>();

            for (int i = 0; i < m_aoPrizes.Count; i++)
            {
                res.Add(m_aoPrizes[i].m_sPrizeId);
            }

            return res;
        }

        void GenerateEnum() {
			// Writes a C# enum with one member per stat id to a fixed asset path, overwriting the
			// file each time.
			System.IO.StreamWriter writer = new System.IO.StreamWriter("Assets/scripts/bounce/menu/achievements/ProgressStatEnum.cs");
			writer.Write("namespace bounce\n");
			writer.Write("{\n");
			writer.Write("\tpublic enum ProgressStatEnum\n");
			writer.Write("\t{\n");
            foreach(ProgressStat oStat in m_aoStats)
			{
                writer.Write("\t\t" + oStat.m_sStatId + ",\n");
            }
            
            writer.Write("\t}\n");
			writer.Write("}\n");
			writer.Close();
		}

		/// <summary>
		/// Runs whenever Unity validates the component, so the enum file is regenerated each time.
		/// </summary>
		void OnValidate() {
			GenerateEnum();
		}
    }
}
