/*
 * Checks that the save survives a new start of the game. The DataFolder field points BOUNCE_DATA
 * at a fresh temporary folder for each test, and newRun stands in for a start: it clears the
 * engine, adds a SaveManager and loads from that folder. One test saves values and reads them back
 * after a second newRun. One checks the defaults a first run writes and a deleted slot. One writes
 * a file with fewer and mismatched fields, then one that is not a save at all. m_iLoadsDone counts
 * load-done events over every run of a test.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using bounce;
using UnityEngine;
using Xunit;

namespace bounce.Tests
{
    public class SaveTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance of the class per test, so each test gets its own folder, and
        /// Dispose deletes it.
        /// </summary>
        private readonly DataFolder m_oFolder = new DataFolder();
        /// <summary>
        /// Incremented by a listener that each newRun adds to its own manager; the tests expect one
        /// per newRun, even when the file cannot be read.
        /// </summary>
        private int m_iLoadsDone;

        public SaveTests()
        {
            // Clears engine objects left over from an earlier test before this one builds its own.
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            m_oFolder.Dispose();
        }

        /// <summary>
        /// Only a path: DataFolder never creates the directory, so a test that writes the file
        /// itself must create the folder first.
        /// </summary>
        private string savePath => Path.Combine(m_oFolder.m_sPath, "save.dat");

        /// <summary>A new run: the engine's state cleared, a new SaveManager in the scene, and the load InitializeBasic makes.</summary>
        private SaveData newRun()
        {
            // Reset first so nothing of the previous run is left in the scene; values seen
            // afterwards can only have come from the file.
            EngineLoop.Reset();
            // The listener is attached before Load is called, so this run's load-done event is
            // counted.
            new GameObject("SaveManager").AddComponent<SaveManager>().m_onLoadDone.AddListener(() => m_iLoadsDone++);
            SceneSingleton<SaveManager>.Instance.Load();
            // The static data Load filled; tests change it and then call SaveManager.save to write
            // it.
            return SaveManager.saveData;
        }

        [Fact]
        public void SavedValuesComeBackAfterAFreshLoadInANewRun()
        {
            SaveData oSave = newRun();
            oSave.m_iFavoriteTeam = -3;
            oSave.setMusicVolume(0.4f);
            oSave.m_sLanguage = "Language 01";
            // Slot 1 is used so that a slot other than the first is checked.
            SeasonTournament oSlot = oSave.m_aoSeasonTournaments[1];
            oSlot.m_iPlayingTeamID = -3;
            oSlot.m_eSeasonTournamentState = eSeasonTournamentState.RegularSeason;
            // The record's id (-3) matches the slot's playing team, which is how GetSelfTeamRecord
            // finds it after the reload.
            oSlot.m_oWesternBasketTeamRecords = new[] { new BasketTeamRecord { m_iPlayingTeamID = -3, m_iVictories = 2 } };
            SaveManager.save();

            oSave = newRun();
            Assert.Equal(-3, oSave.m_iFavoriteTeam);
            // Written through setMusicVolume, read back from the field.
            Assert.Equal(0.4f, oSave.m_fVolumeMusic);
            Assert.Equal("Language 01", oSave.m_sLanguage);
            oSlot = oSave.m_aoSeasonTournaments[1];
            Assert.Equal((-3, eSeasonTournamentState.RegularSeason), (oSlot.m_iPlayingTeamID, oSlot.m_eSeasonTournamentState));
            Assert.Equal(2, oSlot.GetSelfTeamRecord().m_iVictories);
        }

        [Fact]
        public void FirstRunWritesTheDefaultsAndAnEmptiedSlotStaysEmpty()
        {
            SaveData oSave = newRun();
            // With no file present, the first load itself leaves a save file behind.
            Assert.True(File.Exists(savePath));
            Assert.True(SceneSingleton<SaveManager>.Instance.IsLoadDone());
            Assert.Equal(1, m_iLoadsDone);
            Assert.Equal(0, oSave.m_iFavoriteTeam);
            Assert.Equal(3, oSave.m_aoSeasonTournaments.Count);
            Assert.Equal(3, oSave.m_aoPlayOffsTournaments.Count);

            // Slots 0 and 2 are marked so that, after the reload, it shows which slot was emptied
            // and which was kept.
            oSave.m_aoSeasonTournaments[0].m_iPlayingTeamID = -3;
            oSave.m_aoSeasonTournaments[2].m_iPlayingTeamID = -4;
            SaveManager.save();
            // The season menu's delete: SeasonManager replaces the slot with an empty one and saves.
            new GameObject("SeasonManager").AddComponent<SeasonManager>().DeleteSeasonSlot(0);

            oSave = newRun();
            Assert.Equal(3, oSave.m_aoSeasonTournaments.Count);
            // The emptied slot reads back as -2 while slot 2 keeps its -4, and the list still has
            // three slots.
            Assert.Equal(-2, oSave.m_aoSeasonTournaments[0].m_iPlayingTeamID);
            Assert.Equal(-4, oSave.m_aoSeasonTournaments[2].m_iPlayingTeamID);
        }

        /// <summary>Writes a SaveData as an older build would have: only the fields named here.</summary>
        private class OlderSave : ISerializationSurrogate
        {
            /// <summary>
            /// Replaces SaveData's own fields with exactly these entries, recorded under SaveData's
            /// type, so the loader meets a SaveData stream with one slot, a mistyped volume and an
            /// extra name.
            /// </summary>
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                info.AddValue("m_iFavoriteTeam", -3);
                info.AddValue("m_aoSeasonTournaments", new System.Collections.Generic.List<SeasonTournament> { new SeasonTournament { m_iPlayingTeamID = -3 } });
                info.AddValue("m_fVolumeMusic", "a field whose type changed");
                info.AddValue("m_iFieldNoLongerThere", 7);
            }

            /// <summary>
            /// Only writing goes through the surrogate; the game's loader reads without this
            /// selector.
            /// </summary>
            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) => throw new NotSupportedException();
        }

        [Fact]
        public void LoadOfAnOlderSaveKeepsTheMissingDefaultsAndAnUnreadableSaveIsLeftAlone()
        {
            // File.Create needs the folder to exist, and DataFolder does not make it.
            Directory.CreateDirectory(m_oFolder.m_sPath);
            var oSelector = new SurrogateSelector();
            // Registered for all streaming contexts so it applies to the formatter's default
            // context.
            oSelector.AddSurrogate(typeof(SaveData), new StreamingContext(StreamingContextStates.All), new OlderSave());
            using (FileStream oStream = File.Create(savePath))
            {
                // The SaveData passed in is ignored; the surrogate writes its own values.
                new BinaryFormatter { SurrogateSelector = oSelector }.Serialize(oStream, new SaveData());
            }

            SaveData oSave = newRun();
            Assert.Equal(-3, oSave.m_iFavoriteTeam);
            // The string stored under m_fVolumeMusic is not taken: the default 1 stays, as does
            // the commentator flag that the file lacks.
            Assert.Equal(1f, oSave.m_fVolumeMusic);
            Assert.True(oSave.m_bCommentatorOnOff);
            // The single saved slot fills slot 0, and the list is filled back up to the default
            // three.
            Assert.Equal(3, oSave.m_aoSeasonTournaments.Count);
            Assert.Equal(-3, oSave.m_aoSeasonTournaments[0].m_iPlayingTeamID);
            Assert.Equal(3, oSave.m_aoPlayOffsTournaments.Count);

            // Text that is not a serialized stream.
            File.WriteAllText(savePath, "not a save");
            oSave = newRun();
            Assert.Equal(0, oSave.m_iFavoriteTeam);
            Assert.Equal(3, oSave.m_aoSeasonTournaments.Count);
            Assert.Equal(2, m_iLoadsDone);
            // The unreadable file is not overwritten by defaults, and the run still signals its
            // load as done (the second count).
            Assert.Equal("not a save", File.ReadAllText(savePath));
        }
    }
}
