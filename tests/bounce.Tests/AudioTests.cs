/*
 * Tests the game's audio by building small scenes with the Scene helpers, driving them with
 * EngineLoop frames or by writing the match clock directly, and firing the same signals the
 * gameplay code fires. The commentator tests share one builder. It wires a save, a match, an audio
 * manager and a CommentatorManager whose per-language narration dictionaries are filled through
 * reflection. The tests then check which AudioSource is playing on the narrator mixer group. The
 * music tests check state-driven songs, mixer volumes and theme cross-fades, and the crowd test
 * steps CrowdManager by hand to check its murmur, snapshots, cheer and animations. Private fields
 * are reached by their names as strings, so renaming one breaks these tests only when they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using bounce;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace bounce.Tests
{
    /// <summary>
    /// Each test builds its own scene from a fresh root. The crowd test writes the static
    /// GameUtils.ms_oBall and sets it back to null at its end, so later tests do not see that ball.
    /// </summary>
    public class AudioTests
    {
        // ================================================================ //
        // COMMENTATOR
        // ================================================================ //

        [Fact]
        public void StealIsNarratedInTheCurrentLanguageUnlessTheCommentatorIsOff()
        {
            // Each clip is 2 s long, so a line keeps the narrator busy for 2 s plus whatever gap
            // the manager adds.
            AudioClip oEnglish = clip("stolen enUS", 2f), oSpanish = clip("stolen esES", 2f);
            // With two languages, the builder gives each language's dictionary one behaviour: enUS
            // gets the English steal lines and esES the Spanish ones.
            Commentator o = commentator(new[] { steal(oEnglish), steal(oSpanish) }, new[] { "enUS", "esES" });

            // As PlayerSteal fires it when the ball is taken.
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            AudioSource oLine = narration(o.m_oNarrator);
            Assert.Same(oEnglish, oLine.clip);
            // The narration source is expected to be created as a child of the audio manager's
            // object.
            Assert.Same(o.m_oAudio.transform, oLine.transform.parent);

            // As LanguageSlider switches it.
            o.m_oManager.SwitchAndSetLanguage("esES");
            // Moving the clock to 5 s puts the 2 s English line behind it, so the next event is
            // not let go as a busy narrator would let it go.
            matchTime(o.m_oMatch, 5f);
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            Assert.Same(oSpanish, narration(o.m_oNarrator).clip);
            // narration() would already have thrown on the line above if both sources were playing
            // on the group, so this also pins which one stopped.
            Assert.False(oLine.isPlaying);

            // As OptionsBehavior switches it off.
            o.m_oSave.m_oSaveData.setCommentatorOnOff(false);
            // At 10 s the Spanish line is long finished, so only the off switch can explain the
            // silence.
            matchTime(o.m_oMatch, 10f);
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            // SingleOrDefault yields null when no source plays on the narrator group.
            Assert.Null(narration(o.m_oNarrator));
        }

        [Fact]
        public void NarratorWaitsOutItsLineAndGapAndDoesNotRepeatALine()
        {
            // Two lines under one steal type give the pick a real choice between them.
            AudioClip oFirst = clip("stolen 1", 2f), oSecond = clip("stolen 2", 2f);
            Commentator o = commentator(new[] { steal(oFirst, oSecond) }, new[] { "enUS" });
            // The gap between lines is set through its private field by name.
            Scene.set(o.m_oManager, "_addedTimeBeteweenNarrations", 1f);

            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            AudioSource oLine = narration(o.m_oNarrator);

            // Busy for the 2 s line plus the 1 s gap: the event is let go, the line plays on.
            matchTime(o.m_oMatch, 2.9f);
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            // The same source still playing means the second event neither replaced nor restarted
            // the line.
            Assert.Same(oLine, narration(o.m_oNarrator));

            // Free again: the other line, then the first once both were heard.
            matchTime(o.m_oMatch, 3f);
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            AudioClip oNext = narration(o.m_oNarrator).clip;
            Assert.NotSame(oLine.clip, oNext);
            // The second line started at 3 s and is busy until 3 + 2 + 1 = 6 s, so 6 s is again
            // the first free moment.
            matchTime(o.m_oMatch, 6f);
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            // With both clips heard once, the first one is expected to come back rather than the
            // narrator staying silent.
            Assert.Same(oLine.clip, narration(o.m_oNarrator).clip);
        }

        [Fact]
        public void CandidateLinesArePickedByTheirWeight()
        {
            // Lines of no length leave the narrator free for the next event.
            AudioClip oSmack = clip("smack", 0f), oAir = clip("air", 0f);
            // The block behaviour keys its lines by an enum private to it, so the two lists go in
            // under the int values 1 and 0 through addLines.
            var oBlock = ScriptableObject.CreateInstance<BlockNarrationBehaviour>();
            addLines(oBlock, "_narrationSoundsByBlockType", 1, lines(NarrationPriority.Low, oSmack));
            addLines(oBlock, "_narrationSoundsByBlockType", 0, lines(NarrationPriority.Critical, oAir));
            Commentator o = commentator(new[] { oBlock }, new[] { "enUS" });
            // Seeding Unity's random generator makes the 500 picks the same on every run, so the
            // range check cannot fail by chance.
            UnityEngine.Random.InitState(3);

            // As PlayerJumpBlockDunk fires a palmed block: both the smack and the jump block fit,
            // weighing 1 and 4.
            int iSmack = 0;
            for (int i = 0; i < 500; i++)
            {
                // The flags describe a palmed jump block that is also a smack block, so the lines
                // under both keys are candidates at once.
                SignalBus.AbstractFire(new BallBlockedEvent(isGroundBlock: false, isDunkBlock: false, isJumpBlock: true, bIsPalmed: true, isSteal: false, isSmackBlock: true), true);
                if (narration(o.m_oNarrator).clip == oSmack) iSmack++;
            }
            // Weights 1 and 4 give the smack 1 pick in 5, about 100 of 500, and 70 to 130 allows
            // roughly 30 either way.
            Assert.InRange(iSmack, 70, 130);
        }

        [Fact]
        public void BusyNarratorOnlyTakesPriorityLinesAndPracticeOnlyItsOwn()
        {
            AudioClip oStolen = clip("stolen", 2f), oEnd = clip("end", 2f);
            StealNarratorBehaviour oSteal = steal(oStolen);
            var oMatchEnded = ScriptableObject.CreateInstance<MatchEndedNarratorBehaviour>();
            Scene.set(oMatchEnded, "_matchEndedNarrationSounds", lines(NarrationPriority.High, oEnd));
            // oMatchEnded is also passed as the priority behaviour, so it lands in every
            // dictionary's priority list as well as its normal list.
            Commentator o = commentator(new NarratorBehaviourBase[] { oSteal, oMatchEnded }, new[] { "enUS" }, oMatchEnded);

            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            AudioSource oLine = narration(o.m_oNarrator);
            // At 1 s the 2 s steal line is still mid-play, so the repeated steal is expected to be
            // dropped and the same source to keep playing.
            matchTime(o.m_oMatch, 1f);
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            Assert.Same(oLine, narration(o.m_oNarrator));

            // As GameplayManager fires the end of the match: it cuts the line short.
            SignalBus.AbstractFire(new MatchEndedEvent());
            // The end event arrives at 1 s, while the narrator is still busy, yet it stops the
            // running line.
            Assert.False(oLine.isPlaying);
            Assert.Same(oEnd, narration(o.m_oNarrator).clip);

            // From here a behaviour is expected to narrate only if its m_bCanNarrateInPracticeMode
            // is set.
            o.m_oCommon.setPracticeRookie();
            matchTime(o.m_oMatch, 10f);
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            // The end line still being the one on the group shows that the steal was not narrated,
            // even though 10 s leaves the narrator free.
            Assert.Same(oEnd, narration(o.m_oNarrator).clip);
            // The flag is set on the same behaviour instance held by the dictionary, so the change
            // applies without rebuilding anything.
            oSteal.m_bCanNarrateInPracticeMode = true;
            SignalBus.AbstractFire(new BallStoleEvent(true), true);
            // narration() finding only the stolen clip means the end line's source no longer plays
            // on the group.
            Assert.Same(oStolen, narration(o.m_oNarrator).clip);
        }

        // ================================================================ //
        // MUSIC AND SOUND
        // ================================================================ //

        [Fact]
        public void StatesPlayTheirSongsAndSoundsAtTheVolumesOfTheSave()
        {
            GameObject oRoot = Scene.root("game");
            Scene.gameStateManager(oRoot);
            SaveManager oSave = Scene.add<SaveManager>(Scene.child(oRoot, "save"));
            AudioMixer oMixer = new AudioMixer();
            AudioMixerGroup oMusic = new AudioMixerGroup(), oSound = new AudioMixerGroup();
            // The unit is looked up by its name "Whistle", which the PlaySoundUnitByName below
            // gives as m_sUnit. Its 0.8 volume is expected on the created source.
            SoundUnit oWhistle = ScriptableObject.CreateInstance<SoundUnit>();
            oWhistle.name = "Whistle";
            oWhistle.m_aoClips.Add(clip("whistle", 1f));
            oWhistle.m_fVolume = 0.8f;
            // The mixer, both groups and the unit list go into private fields before the root is
            // activated, so they are in place when the manager starts.
            AudioManager oAudio = Scene.add<AudioManager>(Scene.child(oRoot, "audio"), o =>
            {
                Scene.set(o, "m_oMixer", oMixer);
                Scene.set(o, "m_oMusicGroup", oMusic);
                Scene.set(o, "m_oSoundGroup", oSound);
                Scene.set(o, "m_aoSoundUnits", new List<SoundUnit> { oWhistle });
            });
            State oMenu = Scene.state(oRoot, "menu"), oMatch = Scene.state(oRoot, "match");
            // The 60 s songs outlast every frame this test runs, so they can only stop because
            // their state is left.
            PlaySong oMenuSong = Scene.add<PlaySong>(oMenu.gameObject, o => o.m_oClip = clip("menu theme", 60f));
            PlaySong oMatchSong = Scene.add<PlaySong>(oMatch.gameObject, o => o.m_oClip = clip("match theme", 60f));
            PlaySoundUnitByName oKickOff = Scene.add<PlaySoundUnitByName>(oMatch.gameObject, o => o.m_sUnit = "Whistle");
            // As InitializeBasic does at the game's start.
            oAudio.initialize();
            oRoot.SetActive(true);
            // Two frames let the starting state enter; the asserts below expect that state to be
            // the menu.
            EngineLoop.Run(2);

            Assert.True(oMenuSong.m_oSource.isPlaying && oMenuSong.m_oSource.loop);
            Assert.Same(oMusic, oMenuSong.m_oSource.outputAudioMixerGroup);

            oMatch.changeToMe();
            EngineLoop.Run(2);
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // miss because it checks the plain reference. Leaving the menu is therefore expected
            // to destroy its song's source.
            Assert.True(oMenuSong.m_oSource == null);
            Assert.Equal("match theme", oMatchSong.m_oSource.clip.name);
            Assert.True(oKickOff.m_oSource.isPlaying);
            Assert.Same(oSound, oKickOff.m_oSource.outputAudioMixerGroup);
            Assert.Equal(0.8f, oKickOff.m_oSource.volume);
            // The whistle clip is 1 s long. These 60 frames are meant to outlast it, after which
            // its source is expected to be destroyed.
            EngineLoop.Run(60);
            Assert.True(oKickOff.m_oSource == null);

            // As OptionsBehavior sets them from its sliders.
            oSave.m_oSaveData.setMusicVolume(0.5f);
            oSave.m_oSaveData.setCommentatorOnOff(false);
            // One frame lets the save's new values reach the mixer parameters.
            EngineLoop.Run(1);
            Assert.True(oMixer.GetFloat("MusicVolume", out float fMusic));
            Assert.Equal(-6.02f, fMusic, 2);
            Assert.True(oMixer.GetFloat("SoundVolume", out float fSound));
            // The sound level was never changed, and 0 dB is 20·log10(1).
            Assert.Equal(0f, fSound, 3);
            Assert.True(oMixer.GetFloat("CommentatorVolume", out float fCommentator));
            // Turning the commentator off is expected to floor its parameter at -80 dB rather than
            // just lower it.
            Assert.Equal(-80f, fCommentator);
        }

        [Fact]
        public void ThemesCrossFadeBetweenStatesAndAThemeBackSoonResumesWhereItWasCut()
        {
            GameObject oRoot = Scene.root("game");
            Scene.gameStateManager(oRoot);
            GameObject oMusic = Scene.child(oRoot, "music");
            // Both sources start silent. The mixer is expected to move between them, one fading
            // out while the other fades in, as the asserts on A and B show.
            AudioSource oA = Scene.add<AudioSource>(Scene.child(oMusic, "source A"), o => o.volume = 0f);
            AudioSource oB = Scene.add<AudioSource>(Scene.child(oMusic, "source B"), o => o.volume = 0f);
            AudioClip oMenuTheme = clip("menu theme", 60f), oEditorTheme = clip("editor theme", 60f);
            Scene.add<ThemesTransitionMixer>(oMusic, o =>
            {
                Scene.set(o, "m_oTargetAudioSource", new[] { oA, oB });
                // A multiplier of 1 makes full volume exactly 1, as asserted below.
                Scene.set(o, "m_fVolumenMultiplier", 1f);
                Scene.set(o, "m_oThemesRuning", true);
                // addTheme builds the mixer's private register type through reflection.
                addTheme(o, eMusicThemesType.MenuTheme, oMenuTheme);
                addTheme(o, eMusicThemesType.AvatarEditorTheme, oEditorTheme);
            });
            State oMenu = Scene.state(oRoot, "menu"), oEditor = Scene.state(oRoot, "editor");
            Scene.add<TransitionBetweenThemes>(oMenu.gameObject, o => Scene.set(o, "m_oThemeOnEnter", eMusicThemesType.MenuTheme));
            Scene.add<TransitionBetweenThemes>(oEditor.gameObject, o => Scene.set(o, "m_oThemeOnEnter", eMusicThemesType.AvatarEditorTheme));
            oRoot.SetActive(true);

            // Each ramp takes 2 s: the menu theme fades in, playing from its start.
            while (!oB.isPlaying) EngineLoop.Frame();
            // fStart is taken on the frame the menu theme starts, and it is the zero for the
            // resume position checked at the end.
            float fStart = Time.realtimeSinceStartup;
            EngineLoop.Run(50);
            Assert.Same(oMenuTheme, oB.clip);
            Assert.InRange(oB.volume, 0.4f, 0.6f);
            EngineLoop.Run(60);
            // This is asserted exactly, so the ramp must land on 1 and not merely near it.
            Assert.Equal(1f, oB.volume);

            // The menu theme fades out before the editor's fades in.
            oEditor.changeToMe();
            EngineLoop.Run(50);
            Assert.InRange(oB.volume, 0.4f, 0.6f);
            // Halfway through B's fade-out, A has not started, so the two themes never overlap.
            Assert.False(oA.isPlaying);
            while (oB.isPlaying) EngineLoop.Frame();
            Assert.Same(oEditorTheme, oA.clip);
            Assert.True(oA.isPlaying);

            // Back 3 s later, well within the theme's length: it goes on from where it was cut plus
            // the time away, as if it had played on.
            EngineLoop.Run(150);
            oMenu.changeToMe();
            while (!oB.isPlaying) EngineLoop.Frame();
            Assert.Same(oMenuTheme, oB.clip);
            Assert.False(oA.isPlaying);
            // Where the theme was cut plus the time away equals the whole real time since fStart.
            // For example, 5 s played and 3 s away gives a resume position of 8 s, matched to
            // three decimals.
            Assert.Equal(Time.realtimeSinceStartup - fStart, oB.time, 3);
        }

        // ================================================================ //
        // CROWD
        // ================================================================ //

        [Fact]
        public void CrowdStartsWithTheMatchCheersAScoreAndFollowsTheGame()
        {
            GameObject oRoot = Scene.root("game");
            Scene.add<AudioManager>(Scene.child(oRoot, "audio"));
            GameObject oBench = Scene.child(oRoot, "bench");
            // The bench is inactive, so the intro state, teams and ball created under it exist as
            // references without running their own start-up or updates.
            oBench.SetActive(false);
            GameplayManager oMatch = Scene.add<GameplayManager>(Scene.child(oRoot, "match"), o =>
            {
                // The intro is over: the match is under way.
                o.m_oIntro = Scene.add<State>(Scene.child(oBench, "intro"));
                o.m_oMatchState = new MatchState();
                o.m_aoTeams.Add(Scene.add<TeamEntity>(Scene.child(oBench, "Team 01")));
                o.m_aoTeams.Add(Scene.add<TeamEntity>(Scene.child(oBench, "Team 02")));
            });
            // The crowd reads the ball through this static field, which the test clears on its
            // last line.
            GameUtils.ms_oBall = Scene.add<BallEntity>(Scene.child(oBench, "ball"));

            AudioMixerSnapshot oCalm = new AudioMixerSnapshot(), oExcited = new AudioMixerSnapshot();
            AudioMixerGroup oCheering = new AudioMixerGroup();
            AudioMixer oCrowdMixer = new AudioMixer();
            GameObject oStands = Scene.child(oRoot, "stands");
            CrowdClips oLocal = fan(oStands, "local fan"), oVisitor = fan(oStands, "visitor fan");
            CrowdManager oCrowd = Scene.add<CrowdManager>(Scene.child(oRoot, "crowd"), o =>
            {
                Scene.set(o, "m_oCrowdsParent", oStands.transform);
                o.m_aoCrowdsLocal.Add(oLocal.gameObject);
                o.m_aoCrowdsVisitor.Add(oVisitor.gameObject);
                // standsLook fills every palette and sprite sheet list with one entry so that
                // building the fans has something to pick.
                standsLook(o);
                // Two animations of ten frames, changing straight from one to the other.
                o.m_aoCrowdAnimationClips.Add(new CrowdManager.VertexClips { m_sAnimationName = "idle", m_iAnimationIndex = 0, m_fStartAnimation = 0f, m_fEndAnimation = 10f });
                o.m_aoCrowdAnimationClips.Add(new CrowdManager.VertexClips { m_sAnimationName = "celebrate", m_iAnimationIndex = 1, m_fStartAnimation = 10f, m_fEndAnimation = 20f, m_bCelebratingOrIdle = true });
                // Idle-to-celebrate lets clip 0 go to clip 1, and celebrate-to-idle lets clip 1 go
                // back to 0, so each change is a direct swap between the two animations.
                Scene.set(o, "m_aoTransitions", new List<CrowdManager.ListInt> { next(-1, -1), next(-1, -1) });
                Scene.set(o, "m_aoTransitionsIdleToIdle", new List<CrowdManager.ListInt> { next(), next() });
                Scene.set(o, "m_aoTransitionsIdleToCelebrate", new List<CrowdManager.ListInt> { next(1), next() });
                Scene.set(o, "m_aoTransitionsCelebrateToIdle", new List<CrowdManager.ListInt> { next(), next(0) });

                // One murmur clip and one group, but two snapshots for the excitement level to
                // choose between.
                o.m_aoExcitementClips = new[] { clip("crowd murmur", 30f) };
                o.m_aoExcitementGroups = new[] { new AudioMixerGroup() };
                o.m_aoExcitementSnapshots = new[] { oCalm, oExcited };
                o.m_oCheering = ScriptableObject.CreateInstance<SoundUnit>();
                o.m_oCheering.m_aoClips.Add(clip("cheer", 3f));
                o.m_oCheeringGroup = oCheering;
                o.m_oCrowdMixer = oCrowdMixer;
                o.m_oSmoothVolume.m_fSmoothTime = 0.1f;
                o.m_vDistanceExcitementVolumeRange = new Vector2(0f, 10f);
                // The -6 dB and 0 dB asserted later are 20·log10 of this range's ends, 0.5 and 1.
                o.m_vExcitementVolumeRange = new Vector2(0.5f, 1f);
                o.m_vGoalsDifferenceRange = new Vector2(0f, 20f);
                o.m_vGoalsExcitementIntensityRange = new Vector2(0f, 100f);
            });
            oRoot.SetActive(true);
            // On activation each fan is expected to start on the idle animation.
            Assert.Equal("idle", oLocal.m_oCurrentClip.m_sAnimationName);

            // As GameplayManager starts a match that is not practice, then updates it each frame.
            oCrowd.setCrowdsActive(true);
            oCrowd.startMatch();
            // Single() throws unless exactly one AudioSource exists, so starting the match must
            // create only the looping murmur.
            AudioSource oMurmur = UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Single();
            Assert.True(oMurmur.isPlaying && oMurmur.loop);
            // An excitement of 0.5 takes the upper of the two snapshots; each second the score
            // and the ball set it anew.
            Assert.Same(oExcited, AudioMixerSnapshot.current);
            // 1.1 s covers the first once-a-second reset of the excitement.
            crowdFrames(oCrowd, 1.1f);
            Assert.Same(oCalm, AudioMixerSnapshot.current);
            Assert.True(oCrowdMixer.GetFloat("ExcitementVol", out float fVolume));
            // 20·log10(0.5) = -6.02, which rounds to -6 at zero decimals.
            Assert.Equal(-6f, fVolume, 0);

            // The ball near a basket and a home basket that makes it 30-0, which the scored
            // state greets with its SetCrowdAnimation step.
            GameUtils.ms_oBall.m_vPosXZ = new Vector2(10f, 0f);
            // A 30-0 score is a difference of 30, beyond the top of m_vGoalsDifferenceRange at 20.
            oMatch.m_aoTeams[0].m_iScore = 30;
            SetCrowdAnimation oScored = Scene.add<SetCrowdAnimation>(Scene.child(oRoot, "scored"), o => { o.m_iAnimation = UVCrowds.eAnimation.CelebrateLocal; o.m_fDelayTime = 0.5f; });
            // FENVERIXUtils.playEvent runs the step by hand, as the scored state would.
            FENVERIXUtils.playEvent(oScored);
            crowdFrames(oCrowd, 0.4f);
            // 0.4 s is still inside the 0.5 s delay, so the murmur is still the only source and no
            // cheer exists yet.
            Assert.Single(UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None));
            // 0.4 + 0.7 = 1.1 s, which is past the delay and past another once-a-second excitement
            // reset.
            crowdFrames(oCrowd, 0.7f);
            AudioSource oCheer = UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Single(o => o.clip.name == "cheer");
            Assert.True(oCheer.isPlaying);
            Assert.Same(oCheering, oCheer.outputAudioMixerGroup);
            Assert.Equal("celebrate", oLocal.m_oCurrentClip.m_sAnimationName);
            // CelebrateLocal is expected to move only the local fans.
            Assert.Equal("idle", oVisitor.m_oCurrentClip.m_sAnimationName);
            Assert.Same(oExcited, AudioMixerSnapshot.current);
            oCrowdMixer.GetFloat("ExcitementVol", out fVolume);
            Assert.Equal(0f, fVolume, 0);

            // The celebration lasts 3 to 5 s.
            crowdFrames(oCrowd, 5.5f);
            // 5.5 s more is past the 5 s upper bound of the celebration.
            Assert.Equal("idle", oLocal.m_oCurrentClip.m_sAnimationName);
            GameUtils.ms_oBall = null;
        }

        // ================================================================ //
        // HELPERS
        // ================================================================ //

        class Commentator
        {
            public SaveManager m_oSave;
            public GameCommon m_oCommon;
            public GameplayManager m_oMatch;
            public AudioManager m_oAudio;
            /// <summary>
            /// This group is a bare object used as an identity: narration() finds the commentator's
            /// lines by comparing each source's output group with it.
            /// </summary>
            public AudioMixerGroup m_oNarrator;
            public CommentatorManager m_oManager;
        }

        /// <summary>
        /// The commentator in a scene with its save, its match and its audio, one narration
        /// dictionary per language (with all the behaviours when there is one language, else one
        /// each), the first language set as LanguageSlider sets it, and one frame run so that
        /// every object has started.
        /// </summary>
        static Commentator commentator(NarratorBehaviourBase[] _aoBehaviours, string[] _asLanguages, params NarratorBehaviourBase[] _aoPriority)
        {
            var o = new Commentator();
            GameObject oRoot = Scene.root("game");
            o.m_oSave = Scene.add<SaveManager>(Scene.child(oRoot, "save"));
            o.m_oCommon = Scene.add<GameCommon>(Scene.child(oRoot, "common"));
            o.m_oMatch = Scene.add<GameplayManager>(Scene.child(oRoot, "match"));
            o.m_oNarrator = new AudioMixerGroup();
            // The same group object is given to the audio manager, so the sources it creates can
            // later be matched by reference.
            o.m_oAudio = Scene.add<AudioManager>(Scene.child(oRoot, "audio"), a => Scene.set(a, "m_oNarratorGroup", o.m_oNarrator));

            var aoLanguages = new List<Pair<string, NarrationDicctionary>>();
            for (int i = 0; i < _asLanguages.Length; i++)
            {
                var oDictionary = ScriptableObject.CreateInstance<NarrationDicctionary>();
                // With several languages, behaviour i goes to language i, so the array needs at
                // least as many behaviours as there are languages.
                List<NarratorBehaviourBase> aoBehaviours = _asLanguages.Length == 1 ? _aoBehaviours.ToList() : new List<NarratorBehaviourBase> { _aoBehaviours[i] };
                Scene.set(oDictionary, "m_oNarrationBehaviours", aoBehaviours);
                // Every dictionary gets the same priority list. With no priority arguments the
                // params array is empty, which gives an empty list.
                Scene.set(oDictionary, "m_oPriorityNarrationBehaviours", _aoPriority.ToList());
                aoLanguages.Add(new Pair<string, NarrationDicctionary>(_asLanguages[i], oDictionary));
            }
            var oSelector = ScriptableObject.CreateInstance<NarratorLanguageSelector>();
            Scene.set(oSelector, "oNarrationDictionary", aoLanguages);
            o.m_oManager = Scene.add<CommentatorManager>(Scene.child(oRoot, "commentator"), c => Scene.set(c, "oNarratorLanguageSelector", oSelector));

            oRoot.SetActive(true);
            // The language is set after activation, and the frame that follows lets every object
            // start.
            o.m_oManager.SwitchAndSetLanguage(_asLanguages[0]);
            EngineLoop.Run(1);
            return o;
        }

        static void addTheme(ThemesTransitionMixer _oMixer, eMusicThemesType _eType, params AudioClip[] _aoClips)
        {
            Type tRegister = typeof(ThemesTransitionMixer).GetNestedType("ThemeRegister", BindingFlags.NonPublic);
            // Passing true lets Activator use the register type's non-public parameterless
            // constructor.
            object oRegister = Activator.CreateInstance(tRegister, true);
            Scene.set(oRegister, "m_aoThemes", _aoClips.ToList());
            // The Pair is closed over the private register type with MakeGenericType, because that
            // type cannot be named here. The Pair is added through IList because the list's
            // element type is unknown at compile time.
            Scene.get<IList>(_oMixer, "m_oThemes").Add(Activator.CreateInstance(typeof(Pair<,>).MakeGenericType(typeof(eMusicThemesType), tRegister), _eType, oRegister));
        }

        /// <summary>A fan with its body and hair renderers.</summary>
        static CrowdClips fan(GameObject _oStands, string _sName)
        {
            GameObject oFan = Scene.child(_oStands, _sName);
            Scene.add<MeshRenderer>(oFan);
            MeshRenderer oHair = Scene.add<MeshRenderer>(Scene.child(oFan, "hair"));
            // The body renderer sits on the fan itself and the hair on a child. The anchor is the
            // fan's own transform.
            return Scene.add<CrowdClips>(oFan, o => { o.m_oHair = oHair; Scene.set(o, "m_oAnchor", oFan.transform); });
        }

        /// <summary>One hair, one colour of each kind and sprite sheets of 32 frames.</summary>
        static void standsLook(CrowdManager _oCrowd)
        {
            Texture2D oHair = new Texture2D { name = "hair" };
            _oCrowd.m_aoHairsFemaleWhite.Add(oHair);
            _oCrowd.m_aoHairsFemaleBlack.Add(oHair);
            // One white entry in each colour list gives every random colour pick exactly one
            // result.
            foreach (List<Color> ac in new[] { _oCrowd.m_acSkinColorsWhite, _oCrowd.m_acSkinColorsBlack, _oCrowd.m_acHairColorsWhite, _oCrowd.m_acHairColorsBlack, _oCrowd.m_acShoesColors, _oCrowd.m_acShirtColors, _oCrowd.m_acPantsColors }) ac.Add(Color.white);
            foreach (string sSheet in new[] { "hair", "txt_bounce_crowds_spriteSheetFemale_D", "txt_bounce_crowds_spriteSheetFemale_RGBA", "txt_bounce_crowds_spriteSheetFace_D", "txt_bounce_crowds_spriteSheetFace_ALPHA" })
            {
                // Each sheet gets 32 zeroed UV entries in both its old and new lists, one for each
                // of the 32 frames.
                _oCrowd.m_aoFramesInfo.Add(new CrowdManager.FrameInfo { m_sTextureName = sSheet, m_aoUVOld = new Vector4[32].ToList(), m_aoUVNew = new Vector4[32].ToList() });
            }
        }

        static CrowdManager.ListInt next(params int[] _aiClips)
        {
            // Two separate ToList calls give two separate lists, so changing one leaves the other
            // unchanged.
            return new CrowdManager.ListInt { m_aiList = _aiClips.ToList(), m_aiListShuffle = _aiClips.ToList() };
        }

        /// <summary>Frames with the crowd's update, which GameplayManager makes each frame.</summary>
        static void crowdFrames(CrowdManager _oCrowd, float _fSeconds)
        {
            // The 0.001 tolerance stops a sum of frame times that lands a hair under the target,
            // through float rounding, from running one frame too many.
            for (float f = 0f; f < _fSeconds - 0.001f; f += EngineLoop.frameTime)
            {
                EngineLoop.Frame();
                _oCrowd.updateCrowds();
            }
        }

        static StealNarratorBehaviour steal(params AudioClip[] _aoClips)
        {
            var o = ScriptableObject.CreateInstance<StealNarratorBehaviour>();
            // The lines go under key 0 of the steal behaviour's private enum, with High priority.
            addLines(o, "_stealNarrationSoundsByType", 0, lines(NarrationPriority.High, _aoClips));
            return o;
        }

        static AudioList lines(NarrationPriority _ePriority, params AudioClip[] _aoClips)
        {
            var o = ScriptableObject.CreateInstance<AudioList>();
            Scene.set(o, "m_eNarrationPriority", _ePriority);
            // Each clip's name serves as its key in the list.
            foreach (AudioClip oClip in _aoClips) o.Add(oClip, oClip.name);
            return o;
        }

        /// <summary>
        /// Adds the lines under the key of the given value to a behaviour's DictionaryWrapper,
        /// whose key is an enum private to the behaviour.
        /// </summary>
        static void addLines(object _oBehaviour, string _sField, int _iKey, AudioList _oLines)
        {
            object oWrapper = Scene.get<object>(_oBehaviour, _sField);
            // The wrapper's first generic argument is its key type, the enum that the behaviour
            // keeps private.
            Type tKey = oWrapper.GetType().GetGenericArguments()[0];
            // Enum.ToObject turns the int into that enum type, and AddWithKey is found by name and
            // invoked through reflection.
            oWrapper.GetType().GetMethod("AddWithKey").Invoke(oWrapper, new[] { Enum.ToObject(tKey, _iKey), _oLines });
        }

        static AudioClip clip(string _sName, float _fSeconds)
        {
            // The clip is mono at 1000 Hz, so the length in seconds times 1000 is the sample
            // count. For example, 2 s is 2000 samples and 0 s asks for none.
            return AudioClip.Create(_sName, (int)(_fSeconds * 1000), 1, 1000, false);
        }

        /// <summary>The source playing on the narrator's group, if any.</summary>
        static AudioSource narration(AudioMixerGroup _oNarrator)
        {
            // SingleOrDefault returns null when nothing plays on the group and throws when more
            // than one source does, which several asserts rely on.
            return UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).SingleOrDefault(o => o.isPlaying && o.outputAudioMixerGroup == _oNarrator);
        }

        /// <summary>The match clock the commentator measures its lines by.</summary>
        static void matchTime(GameplayManager _oMatch, float _fSeconds)
        {
            // The private clock field is written directly, with no frames run, so time moves only
            // where a test moves it.
            Scene.set(_oMatch, "m_fTimersTime", _fSeconds);
        }
    }
}
