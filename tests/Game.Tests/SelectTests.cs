using System.Linq;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    public class SelectTests
    {
        /// <summary>Starts the game, logs in on its server and opens the menu's child scene.</summary>
        private static GameRun LoginTo(Scenes scene)
        {
            var run = new GameRun(withServer: true).Start();
            bool done = false;
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).SelectMany(_ => UserApi.UserLogin()).SelectMany(_ => UserApi.UserInfo()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 60f), "no login");
            SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { scene });
            Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains(scene.ToString()), 60f), "no " + scene);
            run.Host.WaitIdle();
            return run;
        }

        [Fact]
        public void TeamSelectShowsTheDeckAndTicketThenDecideLeadsToMusicSelect()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                Assert.Equal("2", Host.Find("TeamSelect/autoTicketCount").GetComponent<UnityEngine.UI.Text>().text);
                Assert.False(string.IsNullOrEmpty(Host.Find("TeamSelect/teamName").GetComponent<UnityEngine.UI.Text>().text));
                run.Do("click TeamSelect/useAutoTicketButton");
                Assert.True(Host.Find("TeamSelect/checkMarkImage").activeSelf);
                run.Do("click TeamSelect/decideButton");
                Assert.Contains("MusicSelect", Host.Scenes());
                Assert.True(ValdeNor.Menu.MusicSelect.TeamSelectData.AutoPlay);
            }
        }

        [Fact]
        public void TeamSelectEditLeadsToTeamFormation()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                run.Do("click TeamSelect/editButton");
                Assert.Contains("TeamFormation", Host.Scenes());
            }
        }

        [Fact]
        public void MusicSelectListsTheSongsAndDecideSendsDancePlayThenDanceBattle()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                run.Do("click TeamSelect/decideButton");
                Assert.Equal("First Step", Host.Find("MusicSelect/musicScrollList/itemBase0/worksName").GetComponent<UnityEngine.UI.Text>().text);
                Assert.Equal("Starlight Parade", Host.Find("MusicSelect/musicScrollList/itemBase1/worksName").GetComponent<UnityEngine.UI.Text>().text);
                run.Do("click MusicSelect/difficultyButton"); // Normal -> Hard
                run.Do("click MusicSelect/musicScrollList/itemBase0");
                run.Do("click MusicSelect/transitButton");
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("DanceBattle"), 30f), "no DanceBattle");
                Assert.Equal(103, run.Server.Player.playing); // the first song's Hard level
                Assert.Equal(ValdeNor.DanceBattle.MusicDifficulty.Hard, VELBEVEX.JsonSaveData<ValdeNor.SaveData.PlayDanceSaveData>.Load().Difficulty);
            }
        }
    }
}
