using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// Everything the game keeps between runs, written whole by SaveManager. The field
    /// initializers are the first-run values; a save written before a field existed keeps that
    /// field's initial value on load (see AutoSerializableData).
    /// </summary>
    [Serializable]
    public class SaveData : AutoSerializableData
    {
        private const int SLOT_COUNT = 3;

        // ================================================================ //
        // PLAYER
        // ================================================================ //

        /// <summary>
        /// Bundled team ids are negative; 0 means none chosen yet, which sends the menu to the
        /// rookie setup.
        /// </summary>
        public int m_iFavoriteTeam = 0;
        /// <summary>
        /// Empty for the default ball.
        /// </summary>
        public string m_sBallId = "";
        public float m_fCurrentSpeed = 1f;
        public BasketMatchSettings m_oMatchSettings = new BasketMatchSettings();
        public List<ePartyModifier> m_aePartyModifiersBanned = new List<ePartyModifier>();
        public List<BasketTeam.BasketTeamData> m_aoSavedTeams = new List<BasketTeam.BasketTeamData>();
        public List<AvatarData> m_aoSavedAvatars = new List<AvatarData>();
        /// <summary>
        /// Keyboard remap keys by RemapKeyboardBehavior.m_inputs index.
        /// </summary>
        public List<KeyCode> m_aeInputs = new List<KeyCode>();

        // ================================================================ //
        // SLOTS
        // ================================================================ //

        /// <summary>
        /// Always SLOT_COUNT entries; an empty slot holds a new SeasonTournament, never null.
        /// </summary>
        public List<SeasonTournament> m_aoSeasonTournaments = newSlots<SeasonTournament>();
        public List<PlayOffsTournament> m_aoPlayOffsTournaments = newSlots<PlayOffsTournament>();

        // ================================================================ //
        // PROGRESS
        // ================================================================ //

        public List<string> m_aoUnlockedUnlockables = new List<string>();
        public List<string> m_aoUnlocksToBeSeen = new List<string>();
        /// <summary>
        /// Unlockable ids earned through achievements and not handed out yet.
        /// </summary>
        public List<string> m_aoUnlockedAchievements = new List<string>();
        public List<int> m_aiAchievementsCompleted = new List<int>();
        public Dictionary<string, int> m_dProgressStats = new Dictionary<string, int>();
        public List<string> m_asProgressPrizesWon = new List<string>();
        /// <summary>
        /// Wins of the team with id -(i + 1) at index i; SaveManager.Load makes room for every
        /// bundled team.
        /// </summary>
        public List<int> m_aoWinsByTeam = new List<int>();
        public List<int> m_aiWesternConferenceMastery = new List<int>();
        public List<int> m_aiEasternConferenceMastery = new List<int>();
        public bool m_bPracticeCompleted;
        public bool m_bPraticeProCompleted;

        public int m_iScore;
        public int m_iScored2Points;
        public int m_iScored3Points;
        public int m_iDunks;
        public int m_i_BuzzBeaters;
        public int m_iPasses;
        public int m_iAlleyOop;
        public int m_iBlocks;
        public int m_iFakeShots;
        public int m_iRebounds;
        public int m_iMatchesPlayed;
        public int m_iEastSeasonsRegularFirstRank;
        public int m_iWestSeasonsRegularFirstRank;
        public int m_iSeasonsWon;
        public int m_iPlayOffsWon;
        public int m_iBestOf7PlayOffsWon;

        // ================================================================ //
        // OPTIONS
        // ================================================================ //

        public float m_fVolumeMusic = 1f;
        public float m_fVolumeSound = 1f;
        public float m_fVolumeCommentator = 1f;
        public bool m_bCommentatorOnOff = true;
        /// <summary>
        /// Empty until a language is picked; LanguageSlider then starts from the current one.
        /// </summary>
        public string m_sLanguage = "";
        public int m_iColorBlind = 0;
        public bool m_bBarAccessiblityPattern = false;
        public bool m_bVibrationEnabled = true;
        public bool m_bControllerSpeakerEnabled = true;

        /// <summary>
        /// A first run starts from the screen's own size and the engine's quality level.
        /// </summary>
        public int m_iResolutionWidth_pc = Screen.width;
        public int m_iResolutionHeight_pc = Screen.height;
        public bool m_bFullscreen_pc = true;
        public int m_iQualityLevelIndex_pc = QualitySettings.GetQualityLevel();
        public int m_iFPS_pc = 60;
        public bool m_bVSync_pc = true;

        public SaveData()
        {
        }

        public SaveData(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        private static List<T> newSlots<T>() where T : new()
        {
            List<T> ao = new List<T>();
            for (int i = 0; i < SLOT_COUNT; i++) ao.Add(new T());
            return ao;
        }

        /// <summary>
        /// Tops both slot lists up to SLOT_COUNT and gives each bundled team a win counter.
        /// </summary>
        public void fillMissing(int _iTeamCount)
        {
            while (m_aoSeasonTournaments.Count < SLOT_COUNT) m_aoSeasonTournaments.Add(new SeasonTournament());
            while (m_aoPlayOffsTournaments.Count < SLOT_COUNT) m_aoPlayOffsTournaments.Add(new PlayOffsTournament());
            while (m_aoWinsByTeam.Count < _iTeamCount) m_aoWinsByTeam.Add(0);
        }

        // ================================================================ //
        // SETTERS
        // ================================================================ //

        public void setMusicVolume(float _f) { m_fVolumeMusic = _f; }
        public void setSoundVolume(float _f) { m_fVolumeSound = _f; }
        public void setCommentatorVolume(float _f) { m_fVolumeCommentator = _f; }
        public void setCommentatorOnOff(bool _b) { m_bCommentatorOnOff = _b; }
        public void setVibration(bool _b) { m_bVibrationEnabled = _b; }
        public void setControllerSpeaker(bool _b) { m_bControllerSpeakerEnabled = _b; }
        public void setColorBlind(int _i) { m_iColorBlind = _i; }
        public void setAccebilityBar(bool _b) { m_bBarAccessiblityPattern = _b; }

        public void SetInput(int _iIndex, KeyCode _eKey)
        {
            while (m_aeInputs.Count <= _iIndex) m_aeInputs.Add(default(KeyCode));
            m_aeInputs[_iIndex] = _eKey;
        }

        /// <summary>
        /// Index into SaveManager.getResolutions of the saved size; 0 when it is not there.
        /// </summary>
        public int getCurrentResolutionIndex()
        {
            List<Resolution> aoResolutions = SceneSingleton<SaveManager>.Instance.getResolutions();
            int iIndex = aoResolutions.FindIndex(r => r.width == m_iResolutionWidth_pc && r.height == m_iResolutionHeight_pc);
            return Mathf.Max(iIndex, 0);
        }

        /// <summary>
        /// Keeps and applies the size at that index of SaveManager.getResolutions; an index out
        /// of the list keeps the saved size.
        /// </summary>
        public void setResolutionIndex(int _iIndex, bool _bFullscreen)
        {
            List<Resolution> aoResolutions = SceneSingleton<SaveManager>.Instance.getResolutions();
            if (_iIndex >= 0 && _iIndex < aoResolutions.Count)
            {
                m_iResolutionWidth_pc = aoResolutions[_iIndex].width;
                m_iResolutionHeight_pc = aoResolutions[_iIndex].height;
            }
            m_bFullscreen_pc = _bFullscreen;
            applyResolution();
        }

        public void setQualityLevel(int _iLevel)
        {
            m_iQualityLevelIndex_pc = _iLevel;
            QualitySettings.SetQualityLevel(_iLevel);
        }

        public void setFPS(int _iFPS)
        {
            m_iFPS_pc = _iFPS;
            Application.targetFrameRate = _iFPS;
        }

        public void setVSync(bool _bVSync)
        {
            m_bVSync_pc = _bVSync;
            QualitySettings.vSyncCount = _bVSync ? 1 : 0;
        }

        /// <summary>
        /// Puts the saved graphics options back on the engine, as at the start of a run.
        /// </summary>
        public void applyGraphics()
        {
            applyResolution();
            setQualityLevel(m_iQualityLevelIndex_pc);
            setFPS(m_iFPS_pc);
            setVSync(m_bVSync_pc);
        }

        private void applyResolution()
        {
            Screen.SetResolution(m_iResolutionWidth_pc, m_iResolutionHeight_pc, m_bFullscreen_pc);
        }
    }
}
