using System.Linq;
using Player;
using SceneManage.Scene;
using UniRx;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX.Network;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
    /// <summary>Events, missions and errands, from Home on the server stand-in.</summary>
    public class EventTests
    {
        /// <summary>
        /// Host.Find returns null for a missing object, as the errand test relies on. A wrong or
        /// not yet built path therefore fails here with a null reference rather than an assertion.
        /// </summary>
        private static string Text(string path) => Host.Find(path).GetComponent<Text>().text;

        [Fact]
        public void EventTopPlaysItsStoryFirstThenShowsPointsRankingRewardsAndRules()
        {
            using (var run = MenuTests.ToHome())
            {
                run.Do("click Home/eventButton");
                // The event opens on its story first. Skipping it asks for confirmation, and Yes
                // ends the story.
                run.Do("click Story/scenarioPlayer/view/menuBar/skipButton");
                run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                // Finishing the story makes the server record story 9001 as read. The other event
                // tests pass 9001 in ToHome's read list, so they start past this story.
                Assert.Contains(9001, run.Server.Player.read);
                Assert.Equal("20", Text(Custom + "rewardListPopup(Clone)/contentParent/itemContent(Clone)/countText"));
                run.Do("click " + Custom + "rewardListPopup(Clone)/tapButton");
                run.Do("click " + Custom + "eventRulePopupPrefab(Clone)/rightArrowButton");
                run.Do("click " + Custom + "eventRulePopupPrefab(Clone)/closeButton");
                // The scene list holds only Menu and EventTop, so every popup opened above has
                // been closed.
                Assert.Equal(new[] { "Menu", "EventTop" }, Host.Scenes().ToArray());
                Assert.Equal("0", Text("EventTop/pointText"));
                Assert.Equal("100", Text("EventTop/nextRewardPointText"));
                Assert.Equal("4", Text("EventTop/rankingText"));
                run.Do("click EventTop/pointButton");
                // Host.Texts gives each label as "path: text". This checks the second point-reward
                // row's title.
                Assert.Contains(Custom + "eventConfirmationPopupPrefab(Clone)/eventpointReward/infiniteScrollCustom/itemBase1/baseRT(Clone)/titleText: 500", Host.Texts());
                run.Do("click " + Custom + "eventConfirmationPopupPrefab(Clone)/closeButton");
                run.Do("click EventTop/rankingRewardButton");
                const string ranking = Custom + "eventRankingRewardPopupPrefab(Clone)/";
                Assert.Equal("4 位", Text(ranking + "rankingText"));
                Assert.Equal("200個", Text(ranking + "infiniteScrollCustom/itemBase1/cellRT(Clone)/countText"));
                run.Do("click " + ranking + "closeButton");
                run.Do("click EventTop/rankingButton");
                const string row = Custom + "eventRankingPopupPrefab(Clone)/infiniteScroll/itemBase0/";
                Assert.Equal(new[] { "4", "Tester", "0 Pt" }, new[] { Text(row + "rankText"), Text(row + "nameText"), Text(row + "eventPointText") });
                run.Do("click " + Custom + "eventRankingPopupPrefab(Clone)/closeButton");
                // No ranking popup button is left after closing it.
                Assert.DoesNotContain(Host.Buttons(), b => b.StartsWith(Custom + "eventRanking"));
            }
        }

        [Fact]
        public void EventTopLinksToBattleStoriesMissionsAndExchange()
        {
            using (var run = MenuTests.ToHome(",\"read\":[9001]"))
            {
                // Each pass starts at Home, so the scene is changed back to Home and the host
                // waits idle before the next button.
                foreach (var (button, scene) in new[] { ("danceButton", "TeamSelect"), ("storyButton", "StorySelect"), ("eventMissionButton", "EventMission"), ("exchangeButton", "EventExchange") })
                {
                    run.Do("click Home/eventButton");
                    run.Do("click EventTop/" + button);
                    Assert.True(Host.Scenes().Contains(scene), button + ": " + string.Join(",", Host.Scenes()));
                    SceneManage.SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.Home });
                    run.Host.WaitIdle();
                }
            }
        }

        [Fact]
        public void EventExchangeListsItsItems()
        {
            using (var run = MenuTests.ToHome(",\"read\":[9001]"))
            {
                run.Do("click Home/eventButton");
                run.Do("click EventTop/exchangeButton");
                // A cell named itemBase14 exists, so the exchange list built at least fifteen
                // rows.
                Assert.Equal("ItemName No.14", Text("EventExchange/infiniteScroll/itemBase14/itemNameText"));
                Assert.Equal("2000", Text("EventExchange/possessionItemCountText2"));
            }
        }

        [Fact]
        public void EventMissionsReceiveOneThenAllButNotOneNotCleared()
        {
            using (var run = MenuTests.ToHome(",\"read\":[9001]"))
            {
                var p = run.Server.Player;
                // Mission 101 is marked as cleared on the server. It must be the only one, as the
                // single receive button shows.
                p.missions[101] = 1;
                run.Do("click Home/eventButton");
                run.Do("click EventTop/eventMissionButton");
                Assert.Single(Host.Buttons(), b => b == "EventMission/content/eventMissionCell(Clone)/receiveButton");
                run.Do("click EventMission/content/eventMissionCell(Clone)/receiveButton");
                Assert.Contains(101, p.received);
                // With one cleared mission received and none left, the bulk button is not offered.
                Assert.DoesNotContain("EventMission/bulkButton", Host.Buttons());
                run.Do("click " + Custom + "rewardListPopup(Clone)/tapButton");
                // Clearing 102 only after the first receive means the bulk path is exercised on a
                // freshly opened screen.
                p.missions[102] = 1;
                run.Do("click Menu/commonActionsControl/prevButton");
                run.Do("click Home/eventButton");
                run.Do("click EventTop/eventMissionButton");
                run.Do("click EventMission/bulkButton");
                Assert.Contains(102, p.received);
                // The bulk receive granted 20 of item 70.
                Assert.Equal(20, p.items[70]);
            }
        }

        [Fact]
        public void EventMissionWithoutMissionsStillOpens()
        {
            using (var run = MenuTests.ToHome(",\"read\":[9001]"))
            {
                // An empty mission list must still let the screen finish its setup within ten
                // seconds.
                run.Server.Admin("{\"data\":{\"missions\":[]}}");
                run.Do("click Home/eventButton");
                run.Do("click EventTop/eventMissionButton");
                Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<ValdeNor.Menu.EventMission>().IsInitEnd, 10f), "the mission screen did not finish");
            }
        }

        /// <summary>An ended point event whose next rewards are several builds no reward cells, and an exchange event without items has no icons to wait for.</summary>
        [Fact]
        public void EventTopFinishesForAnEndedEventWithSeveralNextRewardsAndForAnExchangeWithoutItems()
        {
            var errors = new System.Collections.Generic.List<System.Exception>();
            using (var run = MenuTests.ToHome(",\"read\":[9001]"))
            {
                run.Server.Admin("{\"data\":{\"event\":{\"event_status\":3},\"event_point_rewards\":[{\"required_point\":100,\"reward_list\":[{\"item_id\":1,\"count\":50},{\"item_id\":70,\"count\":5}]}]}}");
                // The handler is attached only around the event screen's run, so exceptions logged
                // elsewhere are not collected. It is removed before asserting that nothing was
                // logged.
                EngineHost.ExceptionLogged += errors.Add;
                run.Do("click Home/eventButton");
                EngineHost.RunFor(10f);
                EngineHost.ExceptionLogged -= errors.Add;
                Assert.Empty(errors);
                // The second case uses a different event type with an empty exchange list, then
                // reopens EventTop from Home so it loads this data.
                run.Server.Admin("{\"data\":{\"event\":{\"event_type\":3,\"event_status\":2,\"exchange_item_list\":[]}}}");
                SceneManage.SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.Home });
                run.Host.WaitIdle();
                run.Do("click Home/eventButton");
                Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<ValdeNor.Menu.EventTop>().IsInitEnd, 10f), "the exchange event did not finish");
            }
        }

        [Fact]
        public void MissionsListEachTabAndReceiveOneThenAll()
        {
            using (var run = MenuTests.ToHome())
            {
                var p = run.Server.Player;
                run.Do("click Home/missionButton");
                Assert.Contains(Host.Texts(), t => t.EndsWith("missionText: Log in."));
                // The first receive button under Mission/ in the host's order is used. The
                // assertion shows it belongs to mission 1.
                run.Do("click " + Host.Buttons().First(b => b.StartsWith("Mission/") && b.EndsWith("/receiveButton")));
                Assert.Equal(new[] { 1 }, p.received);
                foreach (var (tab, text) in new[] { ("weeklyToggle", "Dance with Sora 5 times."), ("coachToggle", "Dance 10 times."), ("dancerToggle", "Raise Sora to rank 1.") })
                {
                    run.Do("click Mission/" + tab);
                    Assert.Contains(Host.Texts(), t => t.EndsWith("missionText: " + text));
                }
                run.Do("click Mission/missionFooterUI/characterBulkButton");
                // The character bulk button received only mission 5 besides the earlier 1.
                Assert.Equal(new[] { 1, 5 }, p.received);
            }
        }

        [Fact]
        public void ErrandSendsTwoDancersAndItsResultComesBackWithSoulLinkGains()
        {
            // ToHome is given a rank of 5 for the player before reaching Home.
            using (var run = MenuTests.ToHome(",\"rank\":5"))
            {
                var p = run.Server.Player;
                run.Do("click Home/errandButton");
                run.Do("click Errand/decideButton");
                // The first decide opens the selection. Toggling the cell picks the dancers, and
                // the second decide sends the errand.
                run.Do("click Errand/content/errandCell(Clone)/toggle");
                run.Do("click Errand/decideButton");
                run.Do("wait 6");
                Assert.Equal(new[] { "Menu", "Home" }, Host.Scenes().ToArray());
                Assert.Equal(1, p.errand_id);
                Assert.True(Host.Find("Home/errandRunningObj").activeSelf);
                // Losing focus is what makes the game schedule the errand's local notification.
                // Focus is given back before the run continues.
                EngineHost.SetFocus(false);
                Assert.Contains(AndroidNotificationCenter.ScheduledNotifications, n => n.Notification.Title == ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.LocalNotification.ErrandTitle));
                EngineHost.SetFocus(true);
                // The server clock and the game's frames are both advanced by 1800 seconds, so the
                // server sees the errand as due when Home asks.
                run.Server.Admin("{\"advance_seconds\":1800}");
                run.Do("wait 1800");
                Assert.True(Host.Find("Home/errandFinishObj").activeSelf);
                run.Do("click Home/errandButton");
                // Opening the finished errand clears it on the server and adds at least 30 soul
                // link to the pair 1-2.
                Assert.Equal(0, p.errand_id);
                Assert.True(p.soul_links["1-2"] >= 30);
                const string reward = Custom + "errandRewardPopupPrefab(Clone)/", soul = Custom + "errandSoulLinkPopupPrefab(Clone)/";
                Assert.Equal("Lesson Note×1", Text(reward + "rewardText").Trim());
                run.Do("click " + reward + "okButton");
                // The ?. keeps the wait going while the popup is not yet built. A null fill never
                // equals 0.3.
                Assert.True(EngineHost.RunUntil(() => Host.Find(soul + "soulLinkSettings0/targetFillImage0")?.GetComponent<Image>().fillAmount == 30f / 100, 10f)); // the pair's 30 of level 1's need
                run.Do("click " + soul + "screenButton");
                // Tapping the screen button closes the soul link popup.
                Assert.Null(Host.Find(soul + "screenButton"));
                run.Do("click Menu/commonActionsControl/prevButton");
                Assert.False(Host.Find("Home/errandFinishObj").activeSelf);
            }
        }

        [Fact]
        public void MissionReceiveGrantsAClearedOneAndRefusesOneNotCleared()
        {
            using (var run = TeamTests.Open(Scenes.TeamFormation))
            {
                var p = run.Server.Player;
                int code = 0;
                // Code 0 means pending, -1 means success and 1 means any error, so an error fails
                // the equality below.
                new MissionReceive(1, 1).OnRequestAsObservable<MissionReceive>().Subscribe(_ => code = -1, e => code = 1);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(-1, code);
                Assert.Contains(1, p.received);
                code = 0;
                // The error handler casts to NetworkException to read the server's error code. The
                // refusal must be 1803, and mission 2 must not be recorded.
                new MissionReceive(2, 1).OnRequestAsObservable<MissionReceive>().Subscribe(_ => code = -1, e => code = ((NetworkException)e).ErrorCode);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(1803, code);
                Assert.DoesNotContain(2, p.received);
            }
        }
    }
}
