using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    /// <summary>
    /// Holds the save in m_oSaveData and keeps it in one BinaryFormatter file under
    /// Application.persistentDataPath. Load reads it (or starts from the defaults and writes
    /// them), then raises m_onLoadDone; save() writes the whole of it.
    /// </summary>
    public class SaveManager : SceneSingleton<SaveManager>
    {
        private const string SAVE_FILE = "save.dat";

        public SaveData m_oSaveData = new SaveData();
        public UnityEvent m_onLoadDone = new UnityEvent();

        private bool m_bLoadDone = false;

        public static SaveData saveData
        {
            get { return SceneSingleton<SaveManager>.Instance.m_oSaveData; }
        }

        private static string getSavePath()
        {
            return Path.Combine(Application.persistentDataPath, SAVE_FILE);
        }

        // ================================================================ //
        // LOAD
        // ================================================================ //

        /// <summary>
        /// A save that cannot be read is logged and replaced by the defaults in memory; the file
        /// stays as it is until the next save.
        /// </summary>
        public void Load()
        {
            string sPath = getSavePath();
            bool bFound = File.Exists(sPath);
            m_oSaveData = new SaveData();
            if (bFound)
            {
                try
                {
                    using (FileStream oStream = File.OpenRead(sPath))
                    {
                        m_oSaveData = (SaveData)new BinaryFormatter().Deserialize(oStream);
                    }
                }
                catch (Exception oException)
                {
                    Debug.LogError("Save file could not be read (" + sPath + "): " + oException.Message);
                }
            }

            BasketTeamManager oTeamManager = SceneSingleton<BasketTeamManager>.Instance;
            m_oSaveData.fillMissing(oTeamManager != null ? oTeamManager.getBundledTeamCount() : 0);

            if (!bFound)
            {
                save();
            }

            m_oSaveData.applyGraphics();
            m_bLoadDone = true;
            m_onLoadDone.Invoke();
        }

        public bool IsLoadDone()
        {
            return m_bLoadDone;
        }

        // ================================================================ //
        // SAVE
        // ================================================================ //

        /// <summary>
        /// Writes the current save beside the old file first, then puts it in its place, so an
        /// interrupted write leaves the previous save whole.
        /// </summary>
        public static void save()
        {
            string sPath = getSavePath();
            string sTempPath = sPath + ".tmp";
            using (FileStream oStream = File.Create(sTempPath))
            {
                new BinaryFormatter().Serialize(oStream, saveData);
            }
            File.Move(sTempPath, sPath, true);
        }

        /// <summary>
        /// The avatars are part of the one save (m_oSaveData.m_aoSavedAvatars), so this writes it
        /// whole.
        /// </summary>
        public void saveAvatars()
        {
            save();
        }

        // ================================================================ //
        // OPTIONS
        // ================================================================ //

        /// <summary>
        /// The display's resolutions, in the engine's order; the options index into this list.
        /// </summary>
        public List<Resolution> getResolutions()
        {
            return new List<Resolution>(Screen.resolutions);
        }
    }
}
