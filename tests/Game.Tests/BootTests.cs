/*
 * Drives the Boot scene through the test host. One test checks that the attention text is the
 * localized string and that Boot then gives way to Title. One checks that the skip button shortens
 * the logo sequence. The last writes config into one run's data folder and checks that a second
 * run started on that folder applies it.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValdeNor.LocalizeText;
using ValdeNor.SaveData;
using VELBEVEX;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void StartShowsTheLocalizedAttentionThenChangesToTitle()
        {
            using (var run = new GameRun())
            {
                EngineHost.Start("Boot", Host.GameAssembly);
                EngineHost.RunFrames(3);
                // The text is read after three frames, so Boot has had time to fill it from the
                // localized table.
                var attention = Host.Find("Boot/bootAttention").GetComponent<Text>().text;
                Assert.False(string.IsNullOrEmpty(attention));
                Assert.Equal(LocalizeTextManager.GetText(TextType.Boot.Attention), attention);

                // After idling, Title must be the only scene loaded, so Boot is gone and not
                // merely covered by Title.
                run.Host.WaitIdle();
                Assert.Equal(new[] { "Title" }, Host.Scenes().ToArray());
            }
        }

        [Fact]
        public void SkipButtonCutsTheLogosShort()
        {
            using (var run = new GameRun())
            {
                EngineHost.Start("Boot", Host.GameAssembly);
                // Half a second in, the logos are still running, so the click lands partway
                // through them and the 2 s limit below can only pass if the rest is cut.
                EngineHost.RunFor(0.5f);
                Assert.True(PointerInput.Click(Host.Find("Boot/skipButton")));
                // The three logos take 3 * (2 * duration + waitTime) = 5.4 s of virtual time uncut.
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("Title"), 2f), "no Title by " + Time.time);
            }
        }

        [Fact]
        public void SecondStartReadsTheSavedConfigBack()
        {
            string dataDir;
            using (var first = new GameRun().Start())
            {
                dataDir = first.DataDir;
                var config = JsonSaveData<ConfigSaveData>.Load();
                // FromJsonOverwrite replaces only the two named fields and keeps the rest of the
                // loaded config as it was.
                JsonUtility.FromJsonOverwrite("{\"qualityLevel\":2,\"isScreenRotation\":true}", config);
                config.Save();
            }
            // Passing the same dataDir makes this run read the file saved above. Quality level 2
            // and AutoRotation show that both saved fields were applied during startup.
            using (new GameRun(dataDir).Start())
            {
                Assert.Equal(2, QualitySettings.GetQualityLevel());
                Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
            }
        }
    }
}
