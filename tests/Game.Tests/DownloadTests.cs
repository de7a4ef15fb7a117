/*
 * Every test goes through Begin. It starts a server-backed run, awaits gate, entry and login, runs
 * the before hook, then calls Download with callbacks that log done or cancel. With yes it
 * confirms the size dialog, runs the during hook, waits until the fetch ends and clicks Next.
 * Second runs reuse dataDir to check what the first one kept. Server.Admin seeds news or makes
 * chosen resource paths fail. Dialog and Next come from GameRun through using static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CRI.Adx2;
using Player;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValdeNor.Download;
using VELBEVEX.AssetBundle;
using Xunit;
using UserApi = ValdeNor.User.User;
using static Game.Tests.GameRun;

namespace Game.Tests
{
    /// <summary>Title's download sets on the server stand-in's resource folder (stubs/GameServer/Data/resource).</summary>
    public class DownloadTests
    {
        /// <summary>
        /// A started game after a real entry and login (then before), DownloadManager.Download as Title
        /// calls it ("done" or "cancel" logged); with yes the size dialog is confirmed, then during runs
        /// and the fetch is awaited and its next button clicked.
        /// </summary>
        private static GameRun Begin(DownloadType type, List<string> log, bool yes = true, string dataDir = null, Action<GameRun> before = null, Action<GameRun> during = null)
        {
            var run = new GameRun(dataDir, withServer: true).Start();
            // Each call is mapped to object so that steps with different result types share one
            // loop.
            foreach (var step in new Func<IObservable<object>>[] { () => UserApi.GateOpen().Select(x => (object)x), () => UserApi.UserEntry().Select(x => (object)x), () => UserApi.UserLogin().Select(x => (object)x) })
            {
                bool done = false;
                // An error ends the wait just as completion does, so a failing step does not hold
                // up the next one.
                step().Subscribe(_ => { }, e => done = true, () => done = true);
                Assert.True(EngineHost.RunUntil(() => done, 30f));
            }
            before?.Invoke(run);
            DownloadManager.Instance.Download(type, () => log.Add("done"), () => log.Add("cancel"));
            if (!yes) return run;
            // Host.Find gives null while the dialog is absent, so ?. with == true treats that as
            // "not yet".
            Assert.True(EngineHost.RunUntil(() => Host.Find(Dialog + "buttonYes")?.activeInHierarchy == true, 30f), "no size dialog");
            Assert.EndsWith("MB of data will be downloaded.", Host.Find(Dialog + "message").GetComponent<Text>().text);
            PointerInput.Click(Host.Find(Dialog + "buttonYes"));
            during?.Invoke(run);
            // Next alone is not enough: the wait also needs IsDownloading to be false, so the
            // fetch has really finished.
            Assert.True(EngineHost.RunUntil(() => Host.Find(Next).activeInHierarchy && !DownloadManager.Instance.IsDownloading, 60f), "not fetched");
            PointerInput.Click(Host.Find(Next));
            Assert.True(EngineHost.RunUntil(() => log.Contains("done"), 5f));
            return run;
        }

        [Fact]
        public void DefaultSetFetchesWithProgressAndNewsThenASecondStartFetchesNothing()
        {
            var log = new List<string>();
            var progress = new HashSet<string>();
            string dataDir;
            // Two news items with tag types 1 and 2 give the news popup something to show,
            // including a tag icon.
            const string news = "{\"data\":{\"news\":[{\"news_title\":\"Welcome\",\"news_url\":\"http://127.0.0.1/news/1\",\"banner_path\":\"\",\"release_date\":\"2026/12/01\",\"tag_type\":1,\"is_batch_icon\":false},{\"news_title\":\"Notice\",\"news_url\":\"http://127.0.0.1/news/2\",\"banner_path\":\"\",\"release_date\":\"2026/12/02\",\"tag_type\":2,\"is_batch_icon\":false}]}}";
            using (var run = Begin(DownloadType.Default, log, before: r => r.Server.Admin(news), during: _ => Assert.True(EngineHost.RunUntil(() =>
                {
                    var text = Host.Find("DownloadManager/downloadUI/progressText");
                    // The set keeps each distinct progress text seen while sampling each frame
                    // until Next appears.
                    if (text != null && text.activeInHierarchy) progress.Add(text.GetComponent<Text>().text);
                    return Host.Find(Next).activeInHierarchy;
                }, 60f))))
            {
                dataDir = run.DataDir;
                Assert.Contains(Host.AllObjects(), go => go.name == "newsPopupPrefab(Clone)");
                Assert.Contains(Host.AllObjects(), go => go.name == "tagIcon" && go.activeInHierarchy);
                // More than one distinct text means the progress display changed during the fetch.
                Assert.True(progress.Count > 1, string.Join(",", progress));
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "movie/op/dankira_OP_4M_5e1d.mp4")));
                Assert.True(File.Exists(Path.Combine(CriWare.installTargetPath, "VOICE_PART.cpk")));
                Assert.True(AssetLoader.IsAlreadyDownloaded("BGImages/1"));
            }
            log.Clear();
            // Same data folder with yes false: nothing is left to fetch, so done must come without
            // any size dialog.
            using (Begin(DownloadType.Default, log, yes: false, dataDir: dataDir))
            {
                Assert.True(EngineHost.RunUntil(() => log.Contains("done"), 30f));
                Assert.Null(Host.Find(Dialog + "buttonYes"));
            }
        }

        [Fact]
        public void ClosingTheSizeDialogCancels()
        {
            var log = new List<string>();
            using (Begin(DownloadType.Tuotorial, log, yes: false))
            {
                Assert.True(EngineHost.RunUntil(() => Host.Find(Dialog + "closeButton")?.activeInHierarchy == true, 30f));
                PointerInput.Click(Host.Find(Dialog + "closeButton"));
                Assert.True(EngineHost.RunUntil(() => log.Contains("cancel"), 5f));
                Assert.DoesNotContain("done", log);
            }
        }

        [Fact]
        public void TutorialSetShowsTheProfilesThenTheAssetLoadsFromTheCache()
        {
            var log = new List<string>();
            // The fifteen profile images get their sprites; one shows.
            Func<GameObject, bool> profile = go => Host.PathOf(go).StartsWith("DownloadManager/downloadUI/profileUI/contentParent/") && go.GetComponents<Image>().FirstOrDefault()?.sprite?.name.StartsWith("chrProfile_") == true;
            using (var run = Begin(DownloadType.Tuotorial, log, during: _ => Assert.True(EngineHost.RunUntil(() => Host.AllObjects().Count(profile) == 15 && Host.AllObjects().Any(go => profile(go) && go.activeInHierarchy), 30f), "no profiles")))
            {
                // After the fetch, the server is set to fail this resource's path, so a successful
                // load below can only come from the local cache.
                run.Server.Admin("{\"data\":{\"server\":{\"errors\":{\"resource/android/tutorial/tutorialimage_1a6b6e69\":1}}}}");
                Sprite sprite = null;
                AssetLoader.LoadAsObservable<Sprite>("Tutorial/TutorialImage", "TutorialImage_01").Subscribe(s => sprite = s);
                Assert.True(EngineHost.RunUntil(() => sprite != null, 10f), "not from the cache");
            }
        }

        [Fact]
        public void FirstSetFetchesTheMovieAndPlaysIt()
        {
            var log = new List<string>();
            using (Begin(DownloadType.First, log, during: _ => Assert.True(EngineHost.RunUntil(() =>
                UnityEngine.Object.FindObjectsOfType<UnityEngine.Video.VideoPlayer>().Any(v => v.isPlaying), 30f), "no movie")))
            {
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "movie/op/dankira_OP_4M_5e1d.mp4")));
            }
        }

        [Fact]
        public void SoundPackageOfAnotherHashIsFetchedAgain()
        {
            var log = new List<string>();
            string dataDir, hash = "";
            // The first run fetches the tutorial set into dataDir.
            using (var run = Begin(DownloadType.Tuotorial, log)) dataDir = run.DataDir;
            log.Clear();
            using (Begin(DownloadType.Tuotorial, log, dataDir: dataDir, before: _ =>
            {
                var saved = SoundDownloadSaveData.Load();
                var info = saved.Get("SE_MENU");
                hash = info.hash;
                // Saving "0123" makes the stored hash differ from the server's. After the second
                // Begin, the server's hash is back and the package is available, so it was fetched
                // again.
                saved.Set("SE_MENU", info.path, "0123", info.size, true, true);
                saved.Save();
            }))
            {
                Assert.Equal(hash, SoundDownloadSaveData.Load().Get("SE_MENU").hash);
                Assert.True(SoundDownloadSaveData.Load().Get("SE_MENU").available);
            }
        }

        [Fact]
        public void FailedFetchOffersRetry()
        {
            var log = new List<string>();
            // Replace is used for {0} because the JSON's own braces would break string.Format.
            const string errors = "{\"data\":{\"server\":{\"errors\":{0}}}}";
            using (Begin(DownloadType.Tuotorial, log,
                before: run => run.Server.Admin(errors.Replace("{0}", "{\"resource/android/tutorial/tutorialimage_1a6b6e69\":1}")),
                during: run =>
                {
                    Assert.True(EngineHost.RunUntil(() => Host.Find(Dialog + "buttonNo")?.activeInHierarchy == true, 30f), "no retry");
                    // The error is cleared before Yes is pressed, so the retried fetch succeeds.
                    run.Server.Admin(errors.Replace("{0}", "{}"));
                    // Last of the active matches is clicked, since more than one object can have
                    // this path.
                    PointerInput.Click(Host.AllObjects().Last(go => go.activeInHierarchy && Host.PathOf(go) == Dialog + "buttonYes"));
                }))
            {
                // A retry that succeeds ends in done and never cancels.
                Assert.DoesNotContain("cancel", log);
            }
        }
    }
}
