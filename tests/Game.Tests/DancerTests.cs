using System.Collections.Generic;
using System.Linq;
using Player;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using VELBEVEX.Network;
using Xunit;

namespace Game.Tests
{
    public class DancerTests
    {
        private static string Text(string path) => Host.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        [Fact]
        public void DancerTopListsTheTeamsDancersAndOpensOne()
        {
            using (var run = TeamTests.Open(Scenes.DancerTop))
            {
                Assert.Equal("Noel Gekkoin", Text("DancerTop/scrollTeam/itemBase1/team2/characterName0"));
                run.Do("click DancerTop/scrollTeam/itemBase1/team2/characterNameButton0");
                Assert.Equal("Noel Gekkoin", Text("DancerDetails/profileUI/characterName"));
            }
        }

        [Fact]
        public void DancerDetailsListsKillerTricksAndVoicesAndLinksToSoulLink()
        {
            using (var run = TeamTests.Open(Scenes.DancerDetails, new ValdeNor.Menu.DancerDetailsSceneData(CommonEnums.CharacterID.Sora, Scenes.DancerTop)))
            {
                Assert.Equal("Merry Panic", Text("DancerDetails/profileUI/teamName"));
                run.Do("click DancerDetails/killerTrickToggle");
                Assert.Equal("Sky Jump", Text("DancerDetails/killerTrickListUI/contentParent/killerTrickContent(Clone)/killerTrickName"));
                run.Do("click DancerDetails/voiceToggle");
                Assert.Equal(new[] { "Greeting", "Cheer" }, Host.Texts().Where(t => t.Contains("contentObj(Clone)/title")).Select(t => t.Substring(t.LastIndexOf(' ') + 1)));
                run.Do("click DancerDetails/soulLinkButton");
                Assert.Contains("SoulLink", Host.Scenes());
            }
        }

        [Fact]
        public void SoulLinkPresentRaisesThePairsPointsAndOneNotHeldIsRefused()
        {
            using (var run = TeamTests.Open(Scenes.TeamFormation))
            {
                var p = run.Server.Player;
                int code = 0, level = 0;
                new DancerUseSoulLinkItem(1, 2, 61).OnRequestAsObservable<DancerUseSoulLinkItem>().Subscribe(_ => code = -1, e => code = 1);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(-1, code);
                Assert.Equal(100, p.soul_links.Values.Sum());
                Assert.Equal(0, p.items.GetValueOrDefault(61));
                new DancerSoulLinkRewardList(new[] { 1, 2 }).OnRequestAsObservable<DancerSoulLinkRewardList>().Subscribe(x => level = x.ResponseData.RewardList.Count(r => r.IsReceivedReward), e => level = -1);
                Assert.True(EngineHost.RunUntil(() => level != 0, 30f));
                Assert.True(level >= 1);
                code = 0;
                new DancerUseSoulLinkItem(1, 2, 61).OnRequestAsObservable<DancerUseSoulLinkItem>().Subscribe(_ => code = -1, e => code = ((NetworkException)e).ErrorCode);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(1401, code);
                Assert.Equal(100, p.soul_links.Values.Sum());
            }
        }
    }
}
