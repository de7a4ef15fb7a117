/*
 * Tests that start a game run with its server, reach Title through Title(), and then check sound
 * state. They check the current BGM label and playback in SceneLoader, its status and selector
 * label, volumes, focus pauses, and how cue sheet loading, binding and the sound list download
 * report back. Each test owns its GameRun in a using block, so the run is disposed even when an
 * assert fails. Game time moves only through EngineHost.RunFor and RunUntil, so each assert on a
 * playback follows such a run.
 */
using System.Reflection;
using CRI.Adx2;
using SceneManage;
using SceneManage.Scene;
using UnityEngine;
using ValdeNor.SaveData;
using VELBEVEX;
using Xunit;
using Status = CriAtomExPlayback.Status;

namespace Game.Tests
{
    /// <summary>
    /// The sound jobs from the player's start: Generator makes SoundManager, Title loads
    /// the preload sheets and plays its BGM through BaseScene.PlayBGM.
    /// </summary>
    public class SoundTests
    {
        /// <summary>Starts to Title and gives its scene controller.</summary>
        private static BaseScene Title(GameRun run)
        {
            // Start runs first so that LatestCreateSceneController is read after Title's
            // controller has been created.
            run.Start();
            return SceneLoader.Instance.LatestCreateSceneController;
        }

        [Fact]
        public void TitlePlaysItsBgmThroughBaseScene()
        {
            using (var run = new GameRun(withServer: true))
            {
                Title(run);
                // Title is expected to play BGM_MENU_TOP.
                Assert.Equal("BGM_MENU_TOP", SceneLoader.CurrentBGM);
                Assert.Equal(Status.Playing, SoundManager.GetStatus(SceneLoader.CurrentBGMInfo));
            }
        }

        [Fact]
        public void SceneChangeKeepsTheSameLabelAndReplacesAnother()
        {
            using (var run = new GameRun(withServer: true))
            {
                Title(run);
                // The info object is kept so it can be compared by reference after each scene
                // change.
                var first = SceneLoader.CurrentBGMInfo;
                // Each scene plays its label as its Init does for a scene file that set isOnBGM.
                foreach (var next in new[] { Scenes.Home, Scenes.StorySelect })
                {
                    SceneLoader.Instance.ChangeScene(next, null, null);
                    // RunUntil gives up after 5 s and returns false, so a scene that never opens
                    // fails here.
                    Assert.True(EngineHost.RunUntil(() => SceneLoader.Instance.LatestCreateSceneController.CurrentScene == next, 5f));
                    // Home asks for the label Title already plays, and StorySelect asks for a
                    // different one.
                    SceneLoader.Instance.LatestCreateSceneController.PlayBGM(next == Scenes.Home ? "BGM_MENU_TOP" : "BGM_STORY");
                    // The 0.2 s run lets the playback status settle before it is read.
                    EngineHost.RunFor(0.2f);
                    // With the same label, the same info object is expected to stay current;
                    // Assert.Same checks the reference, not equal values.
                    if (next == Scenes.Home) Assert.Same(first, SceneLoader.CurrentBGMInfo);
                    // The first playback plays on through Home and is Removed once StorySelect's
                    // label replaces it.
                    Assert.Equal(next == Scenes.Home ? Status.Playing : Status.Removed, new CriAtomExPlayback(first.instanceId).status);
                }
                // The loop ends on StorySelect, so its label is current.
                Assert.Equal("BGM_STORY", SceneLoader.CurrentBGM);
                Assert.Equal(Status.Playing, SoundManager.GetStatus(SceneLoader.CurrentBGMInfo));
            }
        }

        [Fact]
        public void InteractiveBgmSwitchesItsSelectorLabel()
        {
            using (var run = new GameRun(withServer: true))
            {
                var scene = Title(run);
                // What the scene file held: an interactive BGM.
                typeof(BaseScene).GetField("isInteractive", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene, true);
                scene.PlayBGM();
                EngineHost.RunFor(0.2f);
                // The playback is built once from the instance id and read again after the second
                // PlayBGM, so the label switch is shown on the same playback.
                var playback = new CriAtomExPlayback(SceneLoader.CurrentBGMInfo.instanceId);
                Assert.Equal(Status.Playing, playback.status);
                Assert.Equal("SelectorLabel_A", playback.GetSelectorLabel("Menu_Bgm_Selector"));

                // The selector id "B" is expected to select SelectorLabel_B.
                typeof(BaseScene).GetField("selectorID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene, "B");
                scene.PlayBGM();
                // No time is run before these asserts, so the switch is expected at once.
                Assert.Equal(Status.Playing, playback.status);
                Assert.Equal("SelectorLabel_B", playback.GetSelectorLabel("Menu_Bgm_Selector"));
            }
        }

        [Fact]
        public void StopBgmClearsTheCurrentTrack()
        {
            using (var run = new GameRun(withServer: true))
            {
                var scene = Title(run);
                // The id is taken before StopBGM because CurrentBGMInfo is null afterwards.
                var id = SceneLoader.CurrentBGMInfo.instanceId;
                scene.StopBGM();
                EngineHost.RunFor(0.2f);
                Assert.Null(SceneLoader.CurrentBGMInfo);
                Assert.Equal(Status.Removed, new CriAtomExPlayback(id).status);
            }
        }

        [Fact]
        public void VoiceAndSePlaybacksEnd()
        {
            using (var run = new GameRun(withServer: true))
            {
                Title(run);
                var voice = SoundUtility.PlayVoice("VO_TITILE_C001_001");
                var se = SoundUtility.PlaySE("SE_SYS_TITLE_START");
                // A 0.1 s run lets both playbacks start before IsPlaying is checked.
                EngineHost.RunFor(0.1f);
                Assert.True(SoundManager.IsPlaying(voice));
                Assert.True(SoundManager.IsPlaying(se));
                // Both must reach Removed within 5 s, meaning each plays to its end without being
                // stopped.
                Assert.True(EngineHost.RunUntil(() => SoundManager.GetStatus(voice) == Status.Removed && SoundManager.GetStatus(se) == Status.Removed, 5f));
            }
        }

        [Fact]
        public void FocusRegainedResumesOnlyWhatSceneLoaderPaused()
        {
            using (var run = new GameRun(withServer: true))
            {
                Title(run);
                var bgm = new CriAtomExPlayback(SceneLoader.CurrentBGMInfo.instanceId);
                // Losing focus is expected to pause the BGM.
                EngineHost.SetFocus(false);
                Assert.True(bgm.IsPaused());
                EngineHost.SetFocus(true);
                Assert.False(bgm.IsPaused());

                // A pause the game made itself stays when focus comes back without being lost.
                SoundManager.Pause(SceneLoader.CurrentBGMInfo);
                // Focus is reported as regained without having been lost, and the pause made by
                // SoundManager.Pause is expected to stay.
                EngineHost.SetFocus(true);
                Assert.True(bgm.IsPaused());
            }
        }

        [Fact]
        public void SoundModeTakesTheCategoryVolumesFromTheConfig()
        {
            using (var run = new GameRun(withServer: true))
            {
                Title(run);
                var config = JsonSaveData<ConfigSaveData>.Load();
                config.SystemBGMVolume = 0.5f;
                config.SystemSEVolume = 0.25f;
                config.DanceBGMVolume = 0.75f;
                // The values are saved before SetSoundMode so the mode switch can pick them up.
                config.Save();
                SoundManager.SetSoundMode(SoundMode.MENU);
                EngineHost.RunFor(0.5f);
                Assert.Equal(0.5f, SoundManager.GetVolume(SoundCategory.BGM));
                Assert.Equal(0.25f, SoundManager.GetVolume(SoundCategory.SE));
                // The BGM playback volume is compared to 3 decimal places. In MENU it follows
                // SystemBGMVolume, 0.5.
                Assert.Equal(0.5f, new CriAtomExPlayback(SceneLoader.CurrentBGMInfo.instanceId).volume, 3);
                SoundManager.SetSoundMode(SoundMode.DANCE);
                // DANCE takes the BGM category volume from DanceBGMVolume, 0.75; the SE volume is
                // not checked after the switch.
                Assert.Equal(0.75f, SoundManager.GetVolume(SoundCategory.BGM));
            }
        }

        [Fact]
        public void LoadCueSheetReportsToItsCallbackAlsoForAMissingSheet()
        {
            using (var run = new GameRun(withServer: true))
            {
                Title(run);
                // Nullable, so null means the callback has not run yet.
                SoundLoader.ErrorStatus? preload = null, missing = null;
                SoundManager.LoadCueSheet("SE_PRELOAD", s => preload = s);
                SoundManager.LoadCueSheet("SE_NOT_THERE", s => missing = s);
                // The wait lasts until both callbacks have reported, 5 s at most.
                Assert.True(EngineHost.RunUntil(() => preload != null && missing != null, 5f));
                // The missing sheet, having no cpk, is left out of the bind: it ends the load
                // without an error status and stays unregistered.
                Assert.Equal(SoundLoader.ErrorStatus.None, preload);
                Assert.Equal(SoundLoader.ErrorStatus.None, missing);
                Assert.Null(CriAtom.GetCueSheet("SE_NOT_THERE"));
            }
        }

        /// <summary>A sheet bound without a saved cpk reports the bind error, not success.</summary>
        [Fact]
        public void BindOfASheetWithoutItsFileReportsTheBindError()
        {
            using (var run = new GameRun(withServer: true))
            {
                Title(run);
                // The SoundLoader is found among the loaded objects, so Bind can be driven
                // directly.
                var loader = Object.FindObjectOfType<SoundLoader>();
                SoundLoader.ErrorStatus? status = null;
                // Bind is an enumerator and only runs when started as a coroutine on the loader.
                loader.StartCoroutine(loader.Bind("SE_NOT_THERE", null, s => status = s));
                Assert.True(EngineHost.RunUntil(() => status != null, 5f));
                // Called directly, Bind reports Bind for the same missing sheet that LoadCueSheet
                // reported as None.
                Assert.Equal(SoundLoader.ErrorStatus.Bind, status);
            }
        }

        [Fact]
        public void SoundListFetchWithoutTheServerReportsTheError()
        {
            using (var run = new GameRun(withServer: true))
            {
                Title(run);
                // The server is stopped after Title, so the sound list fetch started by
                // InitDownload cannot reach it.
                run.Server.Stop();
                SoundDownloader.ErrorStatus? status = null;
                SoundManager.InitDownload(s => status = s);
                // The wait allows up to 10 s for the failed fetch to report.
                Assert.True(EngineHost.RunUntil(() => status != null, 10f));
                Assert.Equal(SoundDownloader.ErrorStatus.Download, status);
            }
        }
    }
}
