/*
 * Runs the game with its server through GameRun and checks the network layer from the user API's
 * calls. The cases are a new user's entry, login and info in order, a maintenance answer, an error
 * with no handler left, and a server slower than the configured timeout and retries. Each test
 * changes the server with an admin JSON before the call it checks. The private Await drives the
 * engine until the observable ends, so each call can be asserted on in line.
 */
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
        /// <summary>
        /// Subscribes, then pumps the engine for up to 60 s until the observable completes or
        /// fails. Only the last value emitted is returned, and default(T) when it completes with
        /// none. A failure is rethrown here so Assert.Throws can catch it.
        /// </summary>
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
                // The gate must open before entry. Entry gives the player id that login must give
                // back, checked at the end, and the server must then hold exactly one user.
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

        [Fact]
        public void MaintenanceAnswerShowsTheMaintenanceDialogAndStaysOnTitle()
        {
            using (var run = new GameRun(withServer: true).Start())
            {
                run.Server.Admin("{\"data\":{\"server\":{\"maintenance\":true}}}");
                run.Do("click Title/startButton");
                Assert.Contains("defaultDialogPrefs(Clone)/message: The server is under maintenance.", Player.Host.Texts());
                run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                Assert.Equal(new[] { "Title" }, Player.Host.Scenes());
            }
        }

        [Fact]
        public void WithNoHandlerTheErrorGoesOnToTheCaller()
        {
            using (var run = new GameRun(withServer: true).Start())
            {
                // With the handlers released, the error reaches the observable, so Await rethrows
                // it and no dialog message is shown.
                ValdeNor.NetworkErrorHandlers.Release();
                run.Server.Admin("{\"data\":{\"server\":{\"errors\":{\"gate/open\":301401}}}}");
                var error = Assert.Throws<NetworkException>(() => Await(UserApi.GateOpen()));
                Assert.Equal(ErrorLevel.Others, error.ErrorLevel);
                Assert.DoesNotContain(Player.Host.Texts(), t => t.StartsWith("defaultDialogPrefs(Clone)/message"));
            }
        }

        [Fact]
        public void ServerThatDoesNotAnswerEndsInTheErrorPathAfterTheRetries()
        {
            using (var run = new GameRun(withServer: true).Start())
            {
                // With a 1 s timeout and a 1500 ms server delay every try times out, so after its
                // one retry the call fails with Timeout and the network error dialog.
                JsonUtility.FromJsonOverwrite("{\"timeoutSeconds\":1,\"retryCount\":1}", NetworkManager.Config);
                run.Server.Admin("{\"data\":{\"server\":{\"delay_ms\":1500}}}");
                var error = Assert.Throws<NetworkException>(() => Await(UserApi.GateOpen()));
                Assert.Equal(ClientErrorType.Timeout, error.ClientErrorType);
                Assert.Contains("defaultDialogPrefs(Clone)/title: Network Error", Player.Host.Texts());
            }
        }
    }
}
