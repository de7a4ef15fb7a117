using System;
using System.Linq;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Team;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    public class TeamTests
    {
        /// <summary>Logs a new user in past the tutorial, opens team formation, then the scene as a menu child.</summary>
        internal static GameRun Open(Scenes scene, SceneData data = null, Action<GameServer.Player> setup = null)
        {
            var run = new GameRun(withServer: true).Start();
            Func<IObservable<object>, bool> wait = o => { var done = false; o.Subscribe(_ => { }, e => done = true, () => done = true); return EngineHost.RunUntil(() => done, 30f); };
            wait(UserApi.GateOpen().Select(x => (object)x));
            wait(UserApi.UserEntry().Select(x => (object)x));
            run.Server.Admin("{\"player\":{\"tutorial_progress\":0}}");
            setup?.Invoke(run.Server.Player);
            wait(UserApi.UserLogin().Select(x => (object)x));
            wait(UserApi.UserInfo().Select(x => (object)x));
            SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.TeamFormation });
            run.Host.WaitIdle();
            if (scene == Scenes.TeamFormation) return run;
            SceneLoader.Instance.ChangeChildScenes(scene, data);
            run.Host.WaitIdle();
            return run;
        }

        private static string Text(string path) => Host.Find(path).GetComponent<Text>().text;

        [Fact]
        public void TeamFormationSwitchesTeamAndMarksTheFavouriteOnTheServer()
        {
            using (var run = Open(Scenes.TeamFormation))
            {
                Assert.Equal("Merry Panic", Text("TeamFormation/teamName"));
                run.Do("click TeamFormation/rightBtton");
                Assert.Equal("Etoile", Text("TeamFormation/teamName"));
                run.Do("click TeamFormation/favoriteButton");
                Assert.Equal(2, run.Server.Player.favorite_team_id);
                Assert.Equal(2, TeamManager.Instance.FavoriteTeamID);
                run.Do("click TeamFormation/leftBtton");
                run.Do("click TeamFormation/rightBtton");
                Assert.True(Host.Find("TeamFormation/favoriteOn").activeSelf);
            }
        }

        [Fact]
        public void CardListSelectsACardForTheTeamSlot()
        {
            using (var run = Open(Scenes.TeamFormation, null, p => p.cards[102] = new GameServer.Card()))
            {
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("statusView/cardSettingS/cardButton")));
                Assert.Equal("2", Text("CardList/cardNumText"));
                var item = UnityEngine.Object.FindObjectsOfType<ValdeNor.Menu.CardInfoSetting>().First(c => c.CardData.CardID == 102);
                UnityEngine.EventSystems.PointerInput.Click(item.GetComponentsInChildren<Button>().First().gameObject);
                run.Do("click CardList/decideButton");
                Assert.Contains("TeamFormation", Host.Scenes());
                Assert.Equal(102, (int)run.Server.Player.teams[0]["dancer_list"][0]["card_id"]);
                Assert.Equal(102, TeamManager.Instance.CurrentTeam.Leader.CardID);
            }
        }

        [Fact]
        public void CardDetailsShowsTheStatsAndTrainingUsesItems()
        {
            using (var run = Open(Scenes.CardDetails, new ValdeNor.Menu.CardDetailsData(101, Scenes.Home)))
            {
                Assert.Equal("120", Text("CardDetails/active"));
                run.Do("click CardDetails/levelupButton");
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("itemButton")));
                Assert.True(Host.Find("CardDetails/afterActive").activeSelf);
                var preview = Text("CardDetails/cardLevel");
                run.Do("click CardDetails/training/decideButton");
                var card = run.Server.Player.cards[101];
                Assert.True(card.level > 1);
                Assert.Contains(">" + card.level + "<", preview);
                Assert.Equal(card.level.ToString(), Text("CardDetails/cardLevel"));
            }
        }

        [Fact]
        public void SkillTreeBulkOpenOpensThePathBeforeThePanelAndRefusesWithoutStars()
        {
            using (var run = Open(Scenes.TeamFormation, null, p => p.cards[101].level = 10))
            {
                var card = run.Server.Player.cards[101];
                int stars = run.Server.Player.free_star_value, code = 0;
                var open = new VELBEVEX.Network.CardSkillTreeBulkOpen(101, 2, false);
                open.OnRequestAsObservable<VELBEVEX.Network.CardSkillTreeBulkOpen>().Subscribe(_ => code = -1, e => code = 1);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(new[] { 1, 2 }, card.panels);
                Assert.Equal(stars - 30, run.Server.Player.free_star_value);
                run.Server.Player.free_star_value = 0;
                code = 0;
                new VELBEVEX.Network.CardSkillTreeBulkOpen(101, 5, false).OnRequestAsObservable<VELBEVEX.Network.CardSkillTreeBulkOpen>().Subscribe(_ => code = -1, e => code = ((VELBEVEX.Network.NetworkException)e).ErrorCode);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(1403, code);
                Assert.Equal(new[] { 1, 2 }, card.panels);
            }
        }
    }
}
