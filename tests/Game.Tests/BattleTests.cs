using System.Collections.Generic;
using System.Linq;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using ValdeNor.DanceBattle;
using ValdeNor.DanceBattle.Note;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    /// <summary>
    /// The dance battle (issue 10) on its song "First Step" (NotesSheet/mus_dnc_001: eight notes, hit at
    /// 3, 4, 5 and 6 s on the lanes Left to Right, a long note on Left from 7 to 8.5 s, a pair at 10 s).
    /// </summary>
    public class BattleTests
    {
        private const string Lanes = "DanceBattle/rhythmGameManager/evaluateManager/tapEvaluateManager/";

        /// <summary>Logs in, picks the first song in music select (auto-play ticket or not) and starts its battle.</summary>
        private static GameRun StartBattle(bool autoPlay, List<DanceBattleState> states = null)
        {
            var run = new GameRun(withServer: true).Start();
            run.Server.Admin("{\"data\":{\"player\":{\"tutorial_progress\":0}}}");
            bool done = false;
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).SelectMany(_ => UserApi.UserLogin()).SelectMany(_ => UserApi.UserInfo()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 60f), "no login");
            SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.TeamSelect });
            Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("TeamSelect"), 60f), "no TeamSelect");
            run.Host.WaitIdle();
            if (autoPlay) run.Do("click TeamSelect/useAutoTicketButton");
            run.Do("click TeamSelect/decideButton");
            run.Do("click MusicSelect/musicScrollList/itemBase0");
            PointerInput.Click(Host.Find("MusicSelect/transitButton"));
            Assert.True(Run(() => DanceBattleMain.IsDancing, states), "no Dance");
            return run;
        }

        /// <summary>Runs to the result screen and gives the ResultData the battle handed it.</summary>
        private static ResultData Result(List<DanceBattleState> states = null)
        {
            Assert.True(Run(() => Host.Scenes().Contains("DanceBattleResult"), states), "no result");
            return Assert.IsType<ResultData>(Object.FindObjectOfType<ValdeNor.Menu.Menu>().SceneData);
        }

        /// <summary>Runs frames until the condition holds, noting each battle state met on the way.</summary>
        private static bool Run(System.Func<bool> condition, List<DanceBattleState> states)
        {
            return EngineHost.RunUntil(() =>
            {
                if (states != null && (states.Count == 0 || states[states.Count - 1] != DanceBattleMain.CurrentState)) states.Add(DanceBattleMain.CurrentState);
                return condition();
            }, 120f);
        }

        private static float Elapsed => DanceBattleUtility.DanceBattle.ElapsedTime;

        /// <summary>Presses a lane at the song time given and releases it a frame later, or at releaseAt.</summary>
        private static void Tap(string lane, float at, float releaseAt = 0f)
        {
            Assert.True(EngineHost.RunUntil(() => Elapsed >= at, 30f), "song stopped before " + at);
            var target = Host.Find(Lanes + lane);
            PointerInput.PointerDown(target);
            EngineHost.Step();
            if (releaseAt > 0f) EngineHost.RunUntil(() => Elapsed >= releaseAt, 30f);
            PointerInput.PointerUp(target);
        }

        [Fact]
        public void AutoPlayRunsTheSongFromMusicSelectToTheResult()
        {
            var states = new List<DanceBattleState>();
            using (StartBattle(autoPlay: true, states))
            {
                var result = Result(states);
                Assert.Equal(new[] { DanceBattleState.Ready, DanceBattleState.OpeningDemo, DanceBattleState.Dance, DanceBattleState.EndingDemo },
                    states.SkipWhile(s => s != DanceBattleState.Ready).Take(4));
                Assert.Equal(8, result.ScoreData.EvaluateData.EvaluateDict.Values.Sum());
                Assert.True(result.ScoreData.Score > 0 && result.ScoreData.RivalScore > 0);
                Assert.Equal("First Step", result.MusicName);
            }
        }

        [Fact]
        public void APlayersTapOnTheLaneIsPerfectAndNotesLeftUntappedAreMissed()
        {
            using (var run = StartBattle(autoPlay: false))
            {
                Assert.True(EngineHost.RunUntil(() => Elapsed >= 2.99f, 30f));
                run.Do("tap " + Lanes + "Left");
                var result = Result();
                Assert.Equal(1, result.ScoreData.EvaluateData.EvaluateDict[EvaluateType.Perfect]);
                Assert.Equal(7, result.ScoreData.EvaluateData.EvaluateDict[EvaluateType.Miss]);
            }
        }

        [Fact]
        public void PauseHoldsTheSongResumeCountsDownAndRetireLeadsBackToTeamSelect()
        {
            using (StartBattle(autoPlay: false))
            {
                Assert.True(EngineHost.RunUntil(() => Elapsed >= 1f, 30f));
                PointerInput.Click(Host.Find("DanceBattle/pauseButton"));
                EngineHost.RunFor(2f);
                var paused = Elapsed;
                PointerInput.Click(Host.Find("defaultDialogPrefs(Clone)/buttonNo"));
                EngineHost.RunFor(0.5f);
                Assert.Equal(paused, Elapsed);                      // counting down
                Assert.True(EngineHost.RunUntil(() => Elapsed > paused, 5f), "not resumed");
                PointerInput.Click(Host.Find("DanceBattle/pauseButton"));
                EngineHost.RunFor(2f);
                PointerInput.Click(Host.Find("defaultDialogPrefs(Clone)/buttonYes"));
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("TeamSelect"), 30f), "no TeamSelect");
            }
        }

        [Fact]
        public void TapsAreJudgedByTheirDistanceFromTheNoteAndLongNotesOnRelease()
        {
            using (StartBattle(autoPlay: false))
            {
                var baseScore = DanceBattleUtility.DanceBattle.StageData.PlayerBaseCalcDict[FieldAttribute.Active];
                Tap("Left", 3.08f);           // Great (within 0.1 s)
                Tap("LeftCenter", 4.2f);      // OK (within 0.25 s)
                Tap("RightCenter", 4.6f);     // Miss (within 0.5 s)
                Tap("Right", 5.3f);           // beyond 0.5 s: not judged,
                Tap("Right", 6f);             // so this one is Perfect
                Tap("Left", 7f, 8.3f);        // Perfect, and the release within a window: Perfect
                var result = Result();        // the pair at 10 s: Miss
                Assert.Equal(new[] { 3, 1, 1, 3 }, new[] { EvaluateType.Perfect, EvaluateType.Great, EvaluateType.OK, EvaluateType.Miss }.Select(t => result.ScoreData.EvaluateData.EvaluateDict[t]));
                // base score of the lane x level rate (Normal: level 2, 1.1) x judgement rate x combo bonus
                // (1.1 from a combo of a quarter of the notes); a Miss scores nothing and breaks the combo.
                float expected = 1.1f * (baseScore[NoteLaneType.Left] * 0.8f + baseScore[NoteLaneType.LeftCenter] * 0.5f * 1.1f
                    + baseScore[NoteLaneType.Right] + baseScore[NoteLaneType.Left] * 1.1f * 2);
                Assert.InRange(result.ScoreData.Score, (int)expected - 1, (int)expected + 1);
                Assert.Equal(result.ScoreData.Score >= result.ScoreData.RivalScore, result.ScoreData.IsWinner);
            }
        }
    }
}
