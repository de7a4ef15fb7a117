using System.Collections.Generic;
using System.Linq;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using VELBEVEX.Network;
using Xunit;

namespace Game.Tests
{
    public class DancerTests
    {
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
