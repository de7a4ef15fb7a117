using System;
using UniRx;
using UnityEngine;
using VELBEVEX.Network;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    public class NetworkTests
    {
        private static T Await<T>(IObservable<T> source)
        {
            T result = default(T);
            bool done = false;
            Exception error = null;
            source.Subscribe(x => result = x, e => { error = e; done = true; }, () => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 60f), "no answer");
            if (error != null) throw error;
            return result;
        }

        [Fact]
        public void EntryMakesTheUserThatLoginAndInfoThenFind()
        {
            using (var run = new GameRun(withServer: true).Start())
            {
                Await(UserApi.GateOpen());
                var entry = Await(UserApi.UserEntry());
                Assert.True(NetworkManager.IsEntry);
                var login = Await(UserApi.UserLogin());
                Assert.NotNull(login);
                var info = Await(UserApi.UserInfo());
                Assert.NotNull(info);
                Assert.True(UserApi.IsLogin);
                Assert.Single(run.Server.Users);
                Assert.Equal(entry.ResponseData.PlayerId, login.ResponseData.PlayerId);
            }
        }
    }
}
