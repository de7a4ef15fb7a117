/*
 * Tests cutscenes and actors in two ways. Some are full game runs that log in on the test server
 * and reach a dance battle, Home or an actor build. Others are direct checks of the bezier,
 * division and curve-type rules. Login is the shared setup: it seeds the server, chains the user
 * API calls, and with battleData goes on through TeamSelect and MusicSelect into the first song's
 * battle. Probe exposes the protected division logic of ActorActionBase so that Rate can drive it
 * with chosen boundaries.
 */
using System.Linq;
using CRI.Adx2;
using CynoTra;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using ValdeNor.ActorSystem;
using ValdeNor.Cutscene;
using ValdeNor.DanceBattle;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    /// <summary>
    /// The interpolation rules the cutscene tracks rest on: bezier curves, division
    /// sections of an action and the curve types.
    /// </summary>
    public class CutsceneTests
    {
        /// <summary>An actor action with its divisions, opening the protected division rules.</summary>
        private sealed class Probe : ActorActionBase<Transform, TimelineItemDivisionData>
        {
            /// <summary>
            /// The boundaries split the length into sections. For example, times 1 and 3 with
            /// length 4 give [0,1), [1,3) and [3,4]. The call picks the section holding at, makes
            /// it current, then returns how far at lies through that section.
            /// </summary>
            public float Rate(float at, float length, params float[] times)
            {
                m_duration = length;
                DivisionList = System.Array.ConvertAll(times, t => new TimelineItemDivisionData { time = t });
                // The division is set before the rate is asked for, and No reads currentDivision
                // after this call.
                SetDivisionNo(GetDivisionNo(at), transform);
                return GetRateInDivision(at);
            }

            public int No { get { return currentDivision; } }
        }

        /// <summary>Starts the game and logs in on its server; with battleData (more server data) it goes on to the first song's battle.</summary>
        private static GameRun Login(string battleData = null)
        {
            var run = new GameRun(withServer: true).Start();
            // battleData is spliced into the data object just after the player entry. It must
            // start with a comma, as the killer-trick test's ",\"musics\":..." does. An empty
            // string adds nothing but still leads on to the battle.
            run.Server.Admin("{\"data\":{\"player\":{\"tutorial_progress\":0}" + battleData + "}}");
            bool done = false;
            // SelectMany starts each call only after the one before it emits. done is set only
            // once UserInfo answers.
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).SelectMany(_ => UserApi.UserLogin()).SelectMany(_ => UserApi.UserInfo()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 60f), "no login");
            // Only null stops here. Login("") seeds no extra data yet still takes the path into a
            // battle.
            if (battleData == null) return run;
            SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.TeamSelect });
            Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("TeamSelect"), 60f));
            run.Host.WaitIdle();
            // Each step clicks by path. itemBase0 is the first entry of the music list, so
            // whatever song the server lists first is the one played.
            run.Do("click TeamSelect/decideButton");
            run.Do("click MusicSelect/musicScrollList/itemBase0");
            run.Do("click MusicSelect/transitButton");
            return run;
        }

        [Fact]
        public void TheBattleOpeningFiresItsTracksThenTheDanceFollowsTheSongAndTheEndingLeadsToTheResult()
        {
            using (Login(""))
            {
                CutscenePlayer opening = null;
                // The assignment inside the condition keeps the found player for the assertions
                // that follow.
                Assert.True(EngineHost.RunUntil(() => (opening = Object.FindObjectsOfType<CutscenePlayer>().FirstOrDefault(p => p.Data.name == "op_001(Clone)")) != null, 60f), "no opening");
                Assert.True(EngineHost.RunUntil(() => opening.CurrentTime > 1.6f, 5f));
                // Unity's Vector3 == compares approximately, so small float error in the camera
                // track still passes, where an exact Assert.Equal could fail.
                Assert.True(opening.GetCamera().Body.transform.localPosition == new Vector3(0, 1.5f, -2), "camera " + opening.GetCamera().Body.transform.localPosition);
                Assert.Equal("pupil_smile", opening.GetActor(0).Facial.PupilTexture?.name);
                Assert.True(SoundManager.IsPlaying(SoundCategory.VOICE), "no voice");
                Assert.True(EngineHost.RunUntil(() => Host.AllObjects().Any(o => o.name == "eff_dance(Clone)"), 1f), "no effect");
                Assert.True(EngineHost.RunUntil(() => DanceBattleMain.CurrentState == DanceBattleState.Dance, 5f));
                var dance = Object.FindObjectsOfType<CutscenePlayer>().First(p => p.Data.name == "dnc_001(Clone)" && p.IsPlaying);
                float drift = 0;
                Assert.True(EngineHost.RunUntil(() =>
                {
                    // Drift is only sampled while the song clock is before the cutscene's MaxTime.
                    // Past that point the cutscene has ended and its CurrentTime can no longer
                    // follow the song.
                    if (DanceBattleUtility.DanceBattle.ElapsedTime < dance.MaxTime) drift = System.Math.Max(drift, System.Math.Abs(dance.CurrentTime - DanceBattleUtility.DanceBattle.ElapsedTime));
                    return DanceBattleMain.CurrentState == DanceBattleState.EndingDemo;
                }, 60f), "no ending");
                Assert.True(drift < 0.001f, "the dance drifts from the song by " + drift);
                // The ending depends on the score: ed_101 when the player won, ed_201 otherwise.
                Assert.Contains(Object.FindObjectsOfType<CutscenePlayer>(), p => p.Data.name == (DanceBattleUtility.DanceBattle.Score.IsWinner ? "ed_101(Clone)" : "ed_201(Clone)") && p.IsPlaying);
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("DanceBattleResult"), 30f), "no result");
            }
        }

        [Fact]
        public void AnActorIsBuiltWithAllItsModules()
        {
            using (Login())
            {
                Actor actor = null;
                var context = new ActorContext();
                // The actor is created inside the costume callback, so it is only built once the
                // context has its costume.
                context.SetCostumeAsync(1, 1).Subscribe(_ => Actor.CreateAsync(context, 0).Subscribe(a => actor = a));
                Assert.True(EngineHost.RunUntil(() => actor != null, 20f), "not built");
                Assert.True(actor.IsSetup());
                // The array is typed as Unity Object, so m == null uses Unity's equality and also
                // catches destroyed modules, not just missing references.
                Assert.DoesNotContain(new Object[] { actor.Spring, actor.HeadLook, actor.Facial, actor.Blink, actor.LipSync, actor.IK, actor.Interaction, actor.Dance, actor.Pose, actor.Shading }, m => m == null);
                Assert.True(actor.Blink.IsAutoBlink);
                actor.HeadLook.LookTarget = actor.Skeleton["chr_Head"];
                // Setting preset 1 and reading it back checks that Facial keeps the chosen preset.
                actor.Facial.SetPreset(1);
                Assert.Equal(1, actor.Facial.GetCurrentPresetId());
            }
        }

        [Fact]
        public void HomeShowsTheCentreDancerInThreeDAndATapPlaysItsVoiceAndMotion()
        {
            using (MenuTests.ToHome())
            {
                var view = Object.FindObjectOfType<Scenario3d>();
                Actor actor = null;
                // Actor 1 is waited on until it exists and IsSetup holds, since a click on a
                // half-built actor would test nothing.
                Assert.True(EngineHost.RunUntil(() => (actor = view.GetActor((ValdeNor.Scenario.CharaId)1)) != null && actor.IsSetup(), 20f), "no actor");
                var home = Object.FindObjectOfType<ValdeNor.Menu.Home>();
                // The click below is made only once Home is neither tap-locked nor playing a
                // scenario.
                Assert.True(EngineHost.RunUntil(() => !home.IsTapLock && !home.IsScenarioPlayback, 20f), "home locked");
                Assert.Equal("adv100001", view.GetCharaState((ValdeNor.Scenario.CharaId)1).poseName);
                Assert.False(SoundManager.IsPlaying(SoundCategory.VOICE));
                PointerInput.Click(actor.gameObject);
                Assert.True(EngineHost.RunUntil(() => SoundManager.IsPlaying(SoundCategory.VOICE), 5f), "no voice");
                // A tap changes the pose from adv100001 to adv100002, alongside the voice.
                Assert.True(EngineHost.RunUntil(() => view.GetCharaState((ValdeNor.Scenario.CharaId)1).poseName == "adv100002", 5f), "no motion");
            }
        }

        [Fact]
        public void TheKillerTrickCutscenePlaysForTheDancerWhoStartsItAndTheDanceGoesOn()
        {
            // The second song, long enough for a killer trick, first in music select.
            var musics = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(GameServer.Server.DefaultDataFile))["musics"].AsArray();
            // The song moved to index 0 replaces the server's music list through Login's data, so
            // Login's click on itemBase0 selects it.
            var song = musics[1];
            musics.RemoveAt(1);
            musics.Insert(0, song);
            using (Login(",\"musics\":" + musics.ToJsonString()))
            {
                const string UI = "DanceBattle/rhythmGameManager/danceBattleUI/";
                // Three seconds into the dance leaves time for the trick's icon and partner choice
                // before anything else is checked.
                Assert.True(EngineHost.RunUntil(() => DanceBattleMain.IsDancing && DanceBattleUtility.DanceBattle.ElapsedTime >= 3f, 60f), "no Dance");
                PointerInput.Click(Host.Find(UI + "icons2"));
                EngineHost.RunFor(1.5f);
                // The 1.5 s wait lets the partner selection open after icons2 is clicked.
                PointerInput.Click(Host.Find(UI + "selectPartner/faces1/button"));
                CutscenePlayer trick = null;
                Assert.True(EngineHost.RunUntil(() => (trick = Object.FindObjectsOfType<CutscenePlayer>().FirstOrDefault(p => p.Data.name == "act_031(Clone)" && p.IsPlaying)) != null, 10f), "no killer trick");
                Assert.True(EngineHost.RunUntil(() => DanceBattleMain.CurrentState == DanceBattleState.Dance, 30f), "the dance does not go on");
                // Once the dance has resumed, the trick's time equals its MaxTime exactly, so it
                // played through to its end.
                Assert.Equal(trick.MaxTime, trick.CurrentTime);
            }
        }

        [Fact]
        public void BezierRunsFromFirstToLastPointThroughTheWeightedMiddle()
        {
            // Quadratic bezier: at 0.5 the weights are 0.25, 0.5 and 0.25. That gives 0.5·(2,4,0)
            // + 0.25·(4,0,8) = (1,2,0) + (1,0,2) = (2,2,2).
            var bezier = new BezierData(Vector3.zero, new Vector3(2, 4, 0), new Vector3(4, 0, 8));
            Assert.Equal(Vector3.zero, bezier.GetPointAtTime(0f));
            Assert.Equal(new Vector3(4, 0, 8), bezier.GetPointAtTime(1f));
            Assert.Equal(new Vector3(2, 2, 2), bezier.GetPointAtTime(0.5f));
        }

        [Fact]
        public void DivisionsSplitAnActionIntoLinearSections()
        {
            using (new GameRun())
            {
                // Probe is a component, so it needs the engine host that GameRun sets up.
                var probe = new GameObject("action").AddComponent<Probe>();
                // With boundaries 1 and 3 over 4 s, each at is the midpoint of its section: 0.5 in
                // [0,1), 2 in [1,3), 3.5 in [3,4]. So every rate is 0.5, and No walks 0, 1, 2.
                Assert.Equal(0.5f, probe.Rate(0.5f, 4f, 1f, 3f));
                Assert.Equal(0, probe.No);
                Assert.Equal(0.5f, probe.Rate(2f, 4f, 1f, 3f));
                Assert.Equal(1, probe.No);
                Assert.Equal(0.5f, probe.Rate(3.5f, 4f, 1f, 3f));
                Assert.Equal(2, probe.No);
            }
        }

        [Fact]
        public void AnUnsetCurveTypeReadsNone()
        {
            // The default of the enum is None, so a curve type that was never set reads None. The
            // names check also fixes the order None, Single, Multi as 0, 1, 2.
            Assert.Equal(AnimationCurveType.None, default(AnimationCurveType));
            Assert.Equal(new[] { "None", "Single", "Multi" }, System.Enum.GetNames(typeof(AnimationCurveType)));
        }
    }
}
