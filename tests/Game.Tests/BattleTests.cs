using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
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
    /// The dance battle on its song "First Step" (NotesSheet/mus_dnc_001: eight notes, hit at
    /// 3, 4, 5 and 6 s on the lanes Left to Right, a long note on Left from 7 to 8.5 s, a pair at 10 s).
    /// </summary>
    public class BattleTests
    {
        private const string Lanes = "DanceBattle/rhythmGameManager/evaluateManager/tapEvaluateManager/";
        private const string UI = "DanceBattle/rhythmGameManager/danceBattleUI/";

        /// <summary>
        /// Logs in, picks the first song in music select (auto-play ticket or not) and starts its battle; the rival's
        /// killer trick only where asked (a 13 s song has no room for it: its window closes 28 s before the end).
        /// </summary>
        private static GameRun StartBattle(bool autoPlay, List<DanceBattleState> states = null, string musics = null, bool rivalTrick = false, int team = 1)
        {
            var run = new GameRun(withServer: true).Start();
            run.Server.Admin("{\"data\":{\"player\":{\"tutorial_progress\":0,\"favorite_team_id\":" + team + "},\"rival\":{\"is_use\":" + (rivalTrick ? "true" : "false") + "}" + (musics == null ? "" : ",\"musics\":" + musics) + "}}");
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

        /// <summary>The second team, of the first rival's characters, opens with its own dancers and meets the other rival.</summary>
        [Fact]
        public void TheSecondTeamDancesAgainstARivalOfOtherCharacters()
        {
            using (StartBattle(autoPlay: true, team: 2))
            {
                Assert.Equal(new[] { 4, 5, 6, 1, 2, 3 }, Result().characterCostumeIDDict.Keys);
            }
        }

        [Fact]
        public void AutoPlayRunsTheSongFromMusicSelectToTheResult()
        {
            var states = new List<DanceBattleState>();
            // The fever chance adds up over the field changes: 10 % from the start + 90 % at 1 s roll Fever for sure.
            var musics = JsonNode.Parse(File.ReadAllText(GameServer.Server.DefaultDataFile))["musics"];
            musics[0]["music_attribute_list"][1]["change_time"] = 1;
            musics[0]["music_attribute_list"][1]["fever_probability"] = 90;
            using (StartBattle(autoPlay: true, states, musics.ToJsonString()))
            {
                Assert.True(EngineHost.RunUntil(() => Elapsed > 1.1f, 10f));
                Assert.Equal(FieldAttribute.Fever, DanceBattleUtility.DanceBattle.CurrentAttribute);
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
                EngineHost.RunFor(0.5f);      // the gauge: the lead over the sum of both shown scores (time factor full under 30 s)
                var calculators = Object.FindObjectOfType<EvaluateCalculatorManager>();
                float player = calculators.Calculator(TeamID.Player).ShowScore, rival = calculators.Calculator(TeamID.Rival).ShowScore;
                Assert.Equal((player - rival) / (player + rival), Object.FindObjectOfType<ValdeNor.DanceBattle.UI.ScoreGauge>().GaugeValue, 3);
                var result = Result();        // the pair at 10 s: Miss
                Assert.Equal(new[] { 3, 1, 1, 3 }, new[] { EvaluateType.Perfect, EvaluateType.Great, EvaluateType.OK, EvaluateType.Miss }.Select(t => result.ScoreData.EvaluateData.EvaluateDict[t]));
                // base score of the lane x level rate (Normal: level 2, 1.1) x judgement rate x combo bonus
                // (1.1 from a combo of a quarter of the notes); a Miss scores nothing and breaks the combo.
                // The leader's skill (card 101, Bright Start: Score, on Evaluate, at every 2 combo) adds 100 twice.
                float expected = 1.1f * (baseScore[NoteLaneType.Left] * 0.8f + baseScore[NoteLaneType.LeftCenter] * 0.5f * 1.1f
                    + baseScore[NoteLaneType.Right] + baseScore[NoteLaneType.Left] * 1.1f * 2) + 2 * 100;
                Assert.InRange(result.ScoreData.Score, (int)expected - 1, (int)expected + 1);
                Assert.Equal(result.ScoreData.Score >= result.ScoreData.RivalScore, result.ScoreData.IsWinner);
            }
        }

        /// <summary>
        /// The killer trick on "Starlight Parade" (NotesSheet/mus_dnc_002, 45 s: the trick can start up to
        /// 28 s before the end; notes at 16, 25, 30, 35 and 40 s on the lanes Left to Right and Left).
        /// </summary>
        [Fact]
        public void TheKillerTrickTakesAPartnerWinsTheFieldOnItsAttributeAndItsHeldScoreCountsInAfterwards()
        {
            // The song first, its field Active; the rival (generator Active) books its trick.
            var musics = JsonNode.Parse(File.ReadAllText(GameServer.Server.DefaultDataFile))["musics"].AsArray();
            var song = musics[1]; musics.RemoveAt(1); musics.Insert(0, song);
            song["music_attribute_list"][0]["music_attribute"] = 1;
            using (StartBattle(autoPlay: false, musics: musics.ToJsonString(), rivalTrick: true))
            {
                var battle = DanceBattleUtility.DanceBattle;
                var player = Object.FindObjectOfType<EvaluateCalculatorManager>().Calculator(TeamID.Player).ScoreData;
                Assert.True(EngineHost.RunUntil(() => Elapsed >= 3f, 30f));
                Assert.Contains(UI + "icons2", Host.Buttons());                         // the trigger offers the trick
                PointerInput.Click(Host.Find(UI + "icons2"));                         // Mahiru (Elegant) starts it
                Assert.True(EngineHost.RunUntil(() => DanceBattleMain.CurrentState == DanceBattleState.BookingPlayerKillerTrickPrepare, 1f));   // the rival books its own
                EngineHost.RunFor(1.5f);
                PointerInput.Click(Host.Find(UI + "selectPartner/faces1/button"));    // with Sora
                Assert.Equal(new[] { 2, 0 }, battle.KillerTrick.Indexes);
                Assert.True(Run(() => DanceBattleMain.CurrentState == DanceBattleState.BookingKillerTrick, null), "no trick");
                Assert.True(EngineHost.RunUntil(() => Elapsed >= 17f, 30f));
                Assert.Equal(0f, player.Score);                                         // the note at 16 s is held aside
                Assert.True(Run(() => DanceBattleMain.IsDancing, null), "no Dance");
                // then counted in, on the field Elegant won (the notes after it missed): base x level rate 1.1
                // x killer trick rate 1.3 x attribute match 1.3.
                float held = battle.StageData.PlayerBaseCalcDict[FieldAttribute.Elegant][NoteLaneType.Left] * 1.1f * 1.3f * 1.3f;
                var result = Result();
                Assert.InRange(result.ScoreData.Score, (int)held - 1, (int)held + 1);
            }
        }

        /// <summary>The combo bonus as the game loads it: 1.1 from a quarter of the notes, 1.2 from a half, 1.3 from three quarters.</summary>
        [Fact]
        public void TheComboBonusRisesAtAQuarterAHalfAndThreeQuartersOfTheNotes()
        {
            var setting = Resources.Load<ScoreSetting>("DanceBattle/Evaluate/ScoreSetting");
            setting.Init(8);
            Assert.Equal(new[] { 1f, 1.1f, 1.1f, 1.2f, 1.2f, 1.3f, 1.3f }, new[] { 1, 2, 3, 4, 5, 6, 8 }.Select(setting.GetComboBonusRate));
        }

        /// <summary>The player wins with a (floored) score at least the rival's: a tie wins, a point less loses.</summary>
        [Fact]
        public void TheBattleIsWonOnATieAndLostBelowTheRival()
        {
            using (new GameRun())
            {
                var go = new GameObject();
                var manager = go.AddComponent<EvaluateCalculatorManager>();
                EvaluateCalculator Team(string field)
                {
                    var calculator = go.AddComponent<EvaluateCalculator>();
                    typeof(EvaluateCalculatorManager).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(manager, calculator);
                    return calculator;
                }
                EvaluateCalculator player = Team("playerCalculator"), rival = Team("rivalCalculator");
                rival.ScoreData.Score = 500f;
                Assert.Equal(new[] { true, true, false }, new[] { 500.9f, 600f, 499.9f }.Select(score => { player.ScoreData.Score = score; return manager.GetResultData().IsWinner; }));
            }
        }

        /// <summary>A rival's team data dropped and finalized leaves the dancers of the server's rival, which music select wraps twice.</summary>
        [Fact]
        public void ARivalTeamDataDroppedLeavesTheRivalsDancers()
        {
            var rival = JsonUtility.FromJson<VELBEVEX.Network.DancePlay.ResponseBody.BasicData.RivalTeamInfoData>("{\"dancer_list\":[{},{}]}");
            new System.Action(() => new ValdeNor.Menu.RivalTeamData(rival))();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            Assert.All(rival.DancerList, Assert.NotNull);
        }
    }
}
