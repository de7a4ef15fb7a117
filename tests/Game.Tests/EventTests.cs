using SceneManage.Scene;
using UniRx;
using UnityEngine;
using VELBEVEX.Network;
using Xunit;

namespace Game.Tests
{
    public class EventTests
    {
        [Fact]
        public void MissionReceiveGrantsAClearedOneAndRefusesOneNotCleared()
        {
            using (var run = TeamTests.Open(Scenes.TeamFormation))
            {
                var p = run.Server.Player;
                int code = 0;
                new MissionReceive(1, 1).OnRequestAsObservable<MissionReceive>().Subscribe(_ => code = -1, e => code = 1);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(-1, code);
                Assert.Contains(1, p.received);
                code = 0;
                new MissionReceive(2, 1).OnRequestAsObservable<MissionReceive>().Subscribe(_ => code = -1, e => code = ((NetworkException)e).ErrorCode);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(1803, code);
                Assert.DoesNotContain(2, p.received);
            }
        }
    }
}
