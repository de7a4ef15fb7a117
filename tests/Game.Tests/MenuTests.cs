using System.Linq;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using Unity.Notifications.Android;
using UnityEngine;
using ValdeNor.SaveData;
using VELBEVEX;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    /// <summary>The menu shell's jobs (issue 7), from the player's start on the server stand-in.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Starts, logs in a user past the tutorial (server data changed first by admin) as Title does,
        /// and changes to Menu with Home as Title's TransitHome does.
        /// </summary>
        internal static GameRun ToHome(string admin = null)
        {
            var run = new GameRun(withServer: true).Start();
            run.Server.Admin("{\"data\":{\"player\":{\"tutorial_progress\":0,\"user_name\":\"Tester\"" + (admin ?? "") + "}}}");
            bool done = false;
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).SelectMany(_ => UserApi.UserLogin()).SelectMany(_ => UserApi.UserInfo())
                .SelectMany(_ => UserApi.LoadAsObservableCachedResources()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 30f), "no login");
            SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.Home });
            run.Host.WaitIdle();
            return run;
        }

        [Fact]
        public void MenuLoadsWithHomeAsItsChild()
        {
            using (var run = ToHome())
            {
                Assert.Equal(new[] { "Menu", "Home" }, Host.Scenes().ToArray());
                Assert.Contains("Menu/commonActionsControl/sideMenuButton", Host.Buttons());
            }
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 0)]
        public void LosingFocusSchedulesStaminaAndErrandNotificationsOnlyWithPushOn(bool push, int count)
        {
            using (var run = ToHome(",\"rank\":5,\"errand_id\":1,\"errand_end\":" + (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600)))
            {
                var config = JsonSaveData<ConfigSaveData>.Load();
                config.IsPushNotification = push;
                config.Save();
                EngineHost.SetFocus(false);
                Assert.Equal(count, AndroidNotificationCenter.ScheduledNotifications.Count);
                EngineHost.SetFocus(true);
                Assert.Empty(AndroidNotificationCenter.ScheduledNotifications);
            }
        }
    }
}
