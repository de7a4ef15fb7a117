/*
 * Runs the cutscenes of a dance battle. Init starts asynchronous loads of both teams' actors, a
 * field post-processing profile, and the dance, opening, win and lose ending and killer-trick
 * cutscene data, and IsReady reports when every load has finished. After that, CreateDanceCutscene
 * builds the main dance player. PlayOpening, PlayKillerTrick and PlayEnding each build a secondary
 * player, held in killerTrickCutscene. The camera-target methods switch which team the main
 * cutscene follows. The actor arrays, the loaded data and the two player references are shared by
 * all these methods, so Init must run and IsReady must be true before any Create or Play call, and
 * OnDestroy tears all of them down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.UIUtility;
using VELBEVEX;
using VELBEVEX.AssetBundle;
using CRI.Adx2;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.PostProcessing;
using ValdeNor.ActorSystem;
using ValdeNor.Cutscene;
using ValdeNor.DanceBattle.KillerTrick;
using ValdeNor.Team;

namespace ValdeNor.DanceBattle
{
    public class CutScenePlayerController : MonoBehaviour
    {
        /// <summary>
        /// Name format for killer-trick cutscenes; the ID is zero-padded to at least three digits,
        /// so ID 5 gives "act_005" and ID 123 gives "act_123".
        /// </summary>
        private const string killerTrickFormat = "act_{0:D3}";

        /// <summary>
        /// Transition component set in the scene; TransitCamera uses it to animate a switch between
        /// team views.
        /// </summary>
        [SerializeField]
        private CameraTransit camTransit = null;

        /// <summary>
        /// Main dance player; null until CreateDanceCutscene runs, and reset to null by PlayEnding
        /// and ReleaseCutscene.
        /// </summary>
        private CutscenePlayer mainCutscene = null;
        /// <summary>
        /// Holds the current secondary player: the opening, a killer trick or the ending. Each Play
        /// method overwrites it, and StopKillerTrick and PlayEnding destroy it.
        /// </summary>
        private CutscenePlayer killerTrickCutscene = null;

        /// <summary>
        /// Filled slot by slot by the asynchronous callbacks in Init, so entries stay null until
        /// each actor has been created; IsReady checks every slot of both arrays.
        /// </summary>
        private Actor[] players = null;
        private Actor[] rivals = null;

        /// <summary>
        /// Team the main cutscene camera follows; set by PlayDance and ChangeCameraTarget, and read
        /// by the camera switch and the active-team helpers.
        /// </summary>
        private TeamID targetTeamID;

        /// <summary>
        /// The selected field value fills the placeholder to form the resource path of the profile.
        /// </summary>
        private string fieldPostProcessingProfileDirectory = "FieldPostProcessingProfiles/{0}";
        private PostProcessingProfile fieldPostProcessing = null;

        /// <summary>
        /// Only read in StopKillerTrick, where a non-null value is passed to SoundManager.Stop with
        /// 0.3.
        /// </summary>
        private PlayInfo killerTrickSoundInfo;

        /// <summary>
        /// Modules requested for every actor created in Init: lip sync and pose.
        /// </summary>
        private const ActorContext.Module flags = 
        ActorContext.Module.LipSync |
        ActorContext.Module.Pose;
        
        /// <summary>
        /// Cloned data delivered by LoadAsyncCutsceneData callbacks; null until loaded, and
        /// destroyed in ReleaseCutscene.
        /// </summary>
        private CutsceneData danceData = null;
        private CutsceneData openingDemoData = null;
        private CutsceneData winEndingData = null;
        private CutsceneData loseEndingData = null;

        //PlayerKillerTrick
        private Dictionary<int, CutsceneData> playerKillerTrickList = new Dictionary<int, CutsceneData>();
        //RivalKillerTrick
        private CutsceneData rivalKillerTrick = null;

        //AssetBundleから読み込むデータのロードが全て終わったかどうか
        private bool loadedPostprocessprofile;
        /// <summary>
        /// One entry per distinct killer-trick ID in the player deck, set to false when its load
        /// starts and to true in the load callback. IsReady needs every value to be true, so an
        /// empty dictionary counts as ready.
        /// </summary>
        private Dictionary<int, bool> loadedPlayerKillerTrickList = new Dictionary<int, bool>();
        /// <summary>
        /// Becomes true either when the rival killer-trick data arrives or at once when no rival
        /// trick is to be loaded.
        /// </summary>
        private bool loadedRivalKillerTrick;


        /// <summary>
        /// Needs killerTrickCutscene to have been set by one of the Play methods, because the
        /// camera is read from it.
        /// </summary>
        public void ShowPlayerKillerTrick(bool visible)
        {
            killerTrickCutscene.GetCamera().gameObject.SetActive(visible);
        }

        public DanceBattleData Data { get; private set; }

        public TeamID TargetTeamID { get { return targetTeamID; } }

        //このインスタンスに対してのすべての非同期ロードが終わっているかどうか
        public bool IsReady
        {
            get
            {
                // The profile flag is set on success, error and cancel alike, so a missing profile
                // still counts as loaded and only leaves fieldPostProcessing null.
                return
                loadedPostprocessprofile &&
                danceData != null &&
                openingDemoData != null &&
                winEndingData != null && 
                loseEndingData != null &&
                players != null &&
                players.All(a => a != null) &&
                rivals != null &&
                rivals.All(a => a != null) &&
                loadedPlayerKillerTrickList.All(item => item.Value) &&
                loadedRivalKillerTrick;
            }
        }

        //このデモ内の指定タイムラインの有効状態を切り替える
        public void ActivateControll<T>(bool isActive) where T : CynoTra.TimelineObject
        {
            // Sets activeSelf on every timeline object of type T under the main cutscene's data,
            // so mainCutscene must already exist.
            IEnumerable<T> musics = mainCutscene.Data.timelineData.GetObjectsInChildren<T>();
            foreach(T timeline in musics)
            {
                timeline.activeSelf = isActive;
            }
        }
        
        //初期化
        public void Init(DanceBattleData data)
        {
            // For each deck member the costume is set asynchronously, and only after that is the
            // actor created, hidden and stored at its deck index.
            var player = data.PlayerTeamDeck.GetActorIDs();
            var rival = data.RivalTeamDeck.GetActorIDs();

            players = new Actor[player.Length];
            rivals = new Actor[rival.Length];

            for (int i = 0; i < player.Length; i++)
            {
                // The loop index is copied so each callback writes its own slot rather than the
                // final value of i.
                int index = i;
                var context = new ActorContext();

                // The hash code of the actor ID is what is passed as the character identifier.
                context.SetCostumeAsync(player[i].GetHashCode(), data.PlayerTeamDeck.GetCostumeID(player[i])).Subscribe(_ =>
                {
                    Actor.CreateAsync(context, 0, flags).Subscribe(actor =>
                    {
                        actor.gameObject.SetActive(false);
                        players[index] = actor;

                    });
                });
            }

            for (int i = 0; i < rival.Length; i++)
            {
                var context = new ActorContext();
                var costumeID = data.RivalTeamDeck.GetCostumeID(rival[i]);

                int index = i;
                context.SetCostumeAsync(rival[i].GetHashCode(), costumeID).Subscribe(_ =>
                {
                    Actor.CreateAsync(context, 0, flags).Subscribe(actor =>
                    {
                        actor.gameObject.SetActive(false);
                        rivals[index] = actor;
                    });
                });
            }

            // Data is assigned before the ending names are built, because those lines read
            // Data.EndingDemo.
            Data = data;
            
            string fieldName = string.Format(fieldPostProcessingProfileDirectory, data.SelectedField);
            // The retry handler always calls onCancel, so a failed load ends the sequence instead
            // of retrying, and both the error and completion handlers mark the profile as loaded.
            AssetLoader.LoadAsObservable<PostProcessingProfile>(
            fieldName,
            true,
            (ex, onRetry, onCancel, onError) =>
            {
                onCancel();
            }).Subscribe(
            asset =>
            {
                fieldPostProcessing = asset;
            }, 
            ex => {
                loadedPostprocessprofile = true;
            }, 
            () => {
                loadedPostprocessprofile = true;
            }).AddTo(gameObject);

            CutscenePlayer.LoadAsyncCutsceneData(data.DanceCutscene, cloneData => { danceData = cloneData; });
            CutscenePlayer.LoadAsyncCutsceneData(data.OpeningDemo, cloneData => { openingDemoData = cloneData; });
            
            // The ending format receives the team value plus one. For example, a format of
            // "end_{0}" with Player as 0 and Rival as 1 would give "end_1" for the win ending and
            // "end_2" for the lose ending.
            string winEndingDemo = string.Format(Data.EndingDemo, (int)TeamID.Player + 1);
            string loseEndingDemo = string.Format(Data.EndingDemo, (int)TeamID.Rival + 1);
            CutscenePlayer.LoadAsyncCutsceneData(winEndingDemo, cloneData => { winEndingData = cloneData; });
            CutscenePlayer.LoadAsyncCutsceneData(loseEndingDemo, cloneData => { loseEndingData = cloneData; });

            //格納
            for (int i = 0; i < Data.PlayerTeamDeck.Actors.Length; i++)
            {
                var actor = Data.PlayerTeamDeck.Actors[i];
                var demoName = string.Format(killerTrickFormat, actor.KillerTrickID);
                //他のキャラが同じキラー技を持っている可能性があるので、それらのキラー技は読み込まない
                if(!loadedPlayerKillerTrickList.ContainsKey(actor.KillerTrickID))
                {
                    // The key is added as false before the load starts, so a later dancer with the
                    // same trick ID skips a second load while IsReady still waits for the first.
                    // The callback stores the data under that ID.
                    loadedPlayerKillerTrickList[actor.KillerTrickID] = false;
                    CutscenePlayer.LoadAsyncCutsceneData(demoName, cloneData => { 
                        playerKillerTrickList[actor.KillerTrickID] = cloneData;
                        loadedPlayerKillerTrickList[actor.KillerTrickID] = true;
                    });
                }
            }

            // This flag can only be true here if Init has already run once, in which case the
            // rival load is skipped. When no rival trick exists or the battle data turns it off,
            // the flag is set at once and rivalKillerTrick stays null.
            if(!loadedRivalKillerTrick)
            {
                var kt = KillerTrickMaster.GetRivalKillerTrick();
                if (kt != null && data.UseRivalKillerTrick)
                {
                    var demoName = string.Format(killerTrickFormat, kt.Data.KillerTrick.KillerTrickID);
                    CutscenePlayer.LoadAsyncCutsceneData(demoName, cloneData => { 
                        rivalKillerTrick = cloneData; 
                        loadedRivalKillerTrick = true;
                    });
                }
                else
                {
                    loadedRivalKillerTrick = true;
                }
            }
        }

        public void Pause()
        {
            if (mainCutscene != null)
            {
                mainCutscene.Pause();
            }
            // Only the voice category is paused, while Resume calls SoundManager.Resume with no
            // category.
            SoundManager.Pause(SoundCategory.VOICE);
        }

        /// <summary>
        /// Reads players, rivals and danceData, so it belongs after IsReady is true. The camera
        /// receives its own instance of the field profile.
        /// </summary>
        public void CreateDanceCutscene(Action onEnded = null)
        {
            mainCutscene = CutscenePlayer.CreatePlayer(false);
            CutscenePlayer.SetData(mainCutscene, players, rivals, danceData, onEnded);
            if(fieldPostProcessing != null) { mainCutscene.GetCamera().SetPostProcessingProfile(Instantiate(fieldPostProcessing)); }
        }

        public CutscenePlayer PlayDance()
        {
            // Rivals are restored to full scale because PlayOpening shrinks them to zero. The
            // rival team is then placed at the rival locator, and after Play, targetTeamID takes
            // the team the cutscene starts on.
            for(int i = 0; i < rivals.Length; ++i) { rivals[i].transform.localScale = Vector3.one; }
            var locator = CutsceneActorLocator.Instance.GetLocator(TeamID.Rival.GetHashCode());
            mainCutscene.ActorController.Set(TeamID.Rival.GetHashCode(), locator);
            mainCutscene.Play();
            targetTeamID = (TeamID)mainCutscene.TeamIndex;
            return mainCutscene;
        }

        public void Resume()
        {
            if (mainCutscene != null)
            {
                mainCutscene.Resume();
            }
            SoundManager.Resume();
        }

        public CutscenePlayer PlayOpening(Action onEnded = null)
        {
            // The player actors are reordered to match the character-ID order from GetDemoIndexes;
            // First throws if an ID has no matching actor.
            var overraideIndexes = GetDemoIndexes();
            //オープニングの並び順を取得
            var dancers = new Actor[overraideIndexes.Length];
            for (int i = 0; i < overraideIndexes.Length; ++i)
            {
                dancers[i] = players.First(dancer => dancer.Context.CharaId == overraideIndexes[i]);
            }
            killerTrickCutscene = CreateDemo(dancers, rivals, openingDemoData, onEnded);
            for(int i = 0; i < rivals.Length; ++i) 
            { 
                // Rivals are made active at zero scale, so they are in the scene but invisible
                // during the opening until PlayDance scales them back to one.
                rivals[i].transform.localScale = Vector3.zero; 
                rivals[i].gameObject.SetActive(true);
            }
            var locator = CutsceneActorLocator.Instance.GetLocator(TeamID.Player.GetHashCode());
            // The opening's rival team is placed at the player locator and given the Empty
            // position, and after Play the main cutscene is told to use the opening player as its
            // override.
            killerTrickCutscene.ActorController.Set(TeamID.Rival.GetHashCode(), locator);
            var team = killerTrickCutscene.ActorController.GetTeam(TeamID.Rival.GetHashCode());
            team.SetActive(CharacterPositionID.Empty);
            killerTrickCutscene.Play();
            mainCutscene.SetOverridePlayer(killerTrickCutscene);
            return killerTrickCutscene;
        }

        public CutscenePlayer PlayEnding(Action onEnded = null)
        {
            // Both players are torn down first, the secondary one after hiding its actors, with
            // DestroyImmediate. After this, mainCutscene is null, so the camera and cut-event
            // methods need a new main player before they can be used again.
            if (killerTrickCutscene != null && killerTrickCutscene.gameObject != null)
            {
                // 主役級は再生後に非アクティブになる
                var actorsActive = killerTrickCutscene.GetActors();
                for (int index = 0; index < actorsActive.Length; ++index) 
                {
                    actorsActive[index].gameObject.SetActive(false);
                } 
                killerTrickCutscene.Stop();
                DestroyImmediate(killerTrickCutscene.gameObject);
                killerTrickCutscene = null;
            }
            if (mainCutscene != null)
            {
                mainCutscene.Stop();
                DestroyImmediate(mainCutscene.gameObject);
                mainCutscene = null;
            }
            
            var overraideIndexes = GetDemoIndexes();
            var dancers = new Actor[overraideIndexes.Length];
            for(int i = 0; i < overraideIndexes.Length; ++i)
            {
                // Dancers are reordered as in PlayOpening, and their IK and spring state is reset
                // before the ending starts.
                dancers[i] = players.First(dancer => dancer.Context.CharaId == overraideIndexes[i]);
                dancers[i].IK.Reset();
                dancers[i].Spring.Reset(10);
            }

            CutsceneData EndingDemoData;
            // In story battles a nonzero ForceWinTeamID is treated as a one-based team: one is
            // subtracted, and the win data is used if the result is Player. In every other case
            // the score's winner flag decides.
            if(DanceBattleUtility.DanceBattle.FromStory && DanceBattleUtility.DanceBattle.ForceWinTeamID != 0)
            {
                var forceWinTeam = (TeamID)(DanceBattleUtility.DanceBattle.ForceWinTeamID - 1);
                EndingDemoData = forceWinTeam == TeamID.Player ? winEndingData : loseEndingData;
            }
            else
            {
                EndingDemoData = DanceBattleUtility.DanceBattle.Score.IsWinner ? winEndingData : loseEndingData;
            }
            // Only the player side is filled for the ending, and TeamIndex is set after Play
            // starts.
            killerTrickCutscene = CreateDemo(dancers, EndingDemoData, onEnded, TeamID.Player);
            killerTrickCutscene.Play();
            killerTrickCutscene.TeamIndex = TeamID.Player.GetHashCode();
            return killerTrickCutscene;
        }

        /// <summary>
        /// Returns character IDs in the order dancers appear in demos. Non-local builds and story
        /// battles use the master order from the level data, and a local build outside story mode
        /// uses the current team's dancer list order.
        /// </summary>
        private int[] GetDemoIndexes()
        {
            //ローカルビルドの場合はマスターのオーダーを参照
            //ストーリーの場合もマスターのオーダーを参照
            if(!BasicConfig.Instance.IsLocalBuild || DanceBattleUtility.DanceBattle.FromStory)
            {
                return Data.DemoLevelData.DemoOrderIndexes;
            }
            //ローカルビルドサーバーの場合は、チームの並び順を参照する
            var dataList = TeamManager.Instance.CurrentTeam.DancerDataList;
            var overraideIndexes = dataList.Select(item => (int)item.GetCharacterData().CharacterID).ToArray();
            return overraideIndexes;
        }

        public CutscenePlayer PlayKillerTrick(KillerTrickGenerateData generateData, Action onEnded)
        {
            // The generate data's team selects both the actor array and the data. Player data is
            // looked up by killer-trick ID, which throws if Init loaded no entry for that ID.
            // Indexes are positions in that team's array.
            var actors = (TeamID)generateData.TeamID == TeamID.Player ? players : rivals;
            var data = (TeamID)generateData.TeamID == TeamID.Player ? playerKillerTrickList[generateData.KillerTrickID] : rivalKillerTrick;
            var dancers = new Actor[generateData.Indexes.Length];
            for (int i = 0; i < generateData.Indexes.Length; ++i)
            {
                dancers[i] = actors[generateData.Indexes[i]];
                dancers[i].Spring.Reset(10);
            }

            // SetActiveActors is appended, so when the trick ends the main cutscene's actors are
            // shown again after the caller's callback runs.
            onEnded += SetActiveActors;
            killerTrickCutscene = CreateDemo(dancers, data, onEnded, generateData.TeamID);
            killerTrickCutscene.TeamIndex = generateData.TeamID.GetHashCode();
            killerTrickCutscene.Play();
            // The main cutscene is overridden by the trick player while it plays.
            mainCutscene.SetOverridePlayer(killerTrickCutscene);

            // 再生開始後、5フレーム分更新してスプリングボーンをリセット
            this.UpdateAsObservable().Take(5).Subscribe((_) => 
            {
                // Runs on each of the first five updates after play starts; Take then ends the
                // subscription.
                ResetSpringBone(generateData.TeamID);
            });
                
            return killerTrickCutscene;
        }

        public void StopKillerTrick()
        {
            // Unlike PlayEnding, this uses Destroy, so the object goes away at the end of the
            // frame, but the field is cleared at once so the next Play can assign a new player.
            if (killerTrickCutscene != null && killerTrickCutscene.gameObject != null)
            {
                killerTrickCutscene.Stop();
                var actors = killerTrickCutscene.GetActors();
                for (int i = 0; i < actors.Length; ++i) { actors[i].gameObject.SetActive(false); }
                Destroy(killerTrickCutscene.gameObject);
                killerTrickCutscene = null;
            }
            
            if (killerTrickSoundInfo != null)
            {
                SoundManager.Stop(killerTrickSoundInfo, 0.3f);
            }
        }

        /// <summary>
        /// The actors go to the player side when teamID is Player and to the rival side otherwise,
        /// with the other side null.
        /// </summary>
        private CutscenePlayer CreateDemo(Actor[] actors, CutsceneData data, Action onEnded, TeamID teamID)
        {
            var player = CutscenePlayer.CreatePlayer(true);
            if(teamID == TeamID.Player)
            {
                CutscenePlayer.SetData(player, actors, null, data, onEnded);
            }
            else
            {
                CutscenePlayer.SetData(player, null, actors, data, onEnded);
            }

            if (fieldPostProcessing != null) { player.GetCamera().SetPostProcessingProfile(Instantiate(fieldPostProcessing)); }
            return player;
        }
        
        /// <summary>
        /// Fills both sides, as the opening needs players and rivals together.
        /// </summary>
        private CutscenePlayer CreateDemo(Actor[] players, Actor[] rivals, CutsceneData data, Action onEnded)
        {
            var player = CutscenePlayer.CreatePlayer(true);
            CutscenePlayer.SetData(player, players, rivals, data, onEnded);
            if (fieldPostProcessing != null) { player.GetCamera().SetPostProcessingProfile(Instantiate(fieldPostProcessing)); }
            return player;
        }

        /// <summary>
        /// Shows every actor of the main cutscene; does nothing when mainCutscene is null.
        /// </summary>
        public void SetActiveActors()
        {
            if(mainCutscene != null)
            {
                var actors = mainCutscene.GetActors();
                for(int i = 0; i < actors.Length; ++i) { actors[i].gameObject.SetActive(true); }
            }
        }

        public void RegistChangeCameraTarget(Func<bool> condition)
        {
            // The event is keyed by the main cutscene's name. When a cut ends and the condition
            // returns true, the camera moves to the team it is not following now, and a null
            // condition never switches.
            mainCutscene.AddCutExitEvent(mainCutscene.name, () => {
                if(condition != null && condition())
                {
                    var t = targetTeamID == TeamID.Player ? TeamID.Rival : TeamID.Player;
                    TransitCamera(t);
                }
            });
        }

        public void RegistForceChangeCameraTarget(TeamID teamID)
        {
            // Registers only when the main cutscene is not already on teamID. The event switches
            // the camera and then clears the cut events, so it fires once.
            if(mainCutscene.TeamIndex != teamID.GetHashCode())
            {
                mainCutscene.AddCutExitEvent(() => {
                    TransitCamera(teamID);
                    mainCutscene.ClearCutEvent();
                });
            }
        }

        public void ForceUpdateByCurrentTime()
        {
            // Needs mainCutscene to exist.
            mainCutscene.ForceSetCurrentTime();
        }

        public void ResetSpringBone(TeamID team)
        {
            // Forces a spring reset on every actor of the team that has a Spring component.
            var actors = team == TeamID.Player ? players : rivals;
            for(int i = 0; i < actors.Length; ++i)
            {
                if(actors[i].Context.CharaId == 7 || actors[i].Context.CharaId == 14)
                {
                    if(actors[i].Spring != null) { actors[i].Spring.ForceReset(); }
                }
                else
                {
                    if(actors[i].Spring != null) { actors[i].Spring.ForceReset(); }
                }
            }
        }

        private void TransitCamera(TeamID teamID)
        {
            // Elapsed time is captured when the transition starts. The last callback returns the
            // battle time passed since then, or 0 if the battle object is gone: captured at 12.0
            // and read at 12.5, it returns 0.5.
            var currentTime = DanceBattleUtility.DanceBattle.ElapsedTime;

            // Player transitions go right and rival transitions go left, and the second callback
            // performs the actual target switch.
            CameraTransit.TransitDir dir = teamID == TeamID.Player ? CameraTransit.TransitDir.Right : CameraTransit.TransitDir.Left;

            camTransit.Transit(dir, () =>
            {
                ChangeCameraTarget(teamID);

            }, () => {

                var diff = 0f;
                if(DanceBattleUtility.DanceBattle != null) { diff = DanceBattleUtility.DanceBattle.ElapsedTime - currentTime; }
                return diff;

            });
        }

        public void ChangeCameraTarget(TeamID teamID)
        {
            // Pending cut events are cleared even when the team does not change, and otherwise
            // TeamIndex and targetTeamID are updated together.
            mainCutscene.ClearCutEvent();

            if (mainCutscene.TeamIndex == teamID.GetHashCode())
            {
                return;
            }
            mainCutscene.TeamIndex = (int)teamID;
            targetTeamID = teamID;
        }

        public int GetMainCutEventNum()
        {
            // Gives 0 when there is no main cutscene, for example after PlayEnding.
            return mainCutscene != null ? mainCutscene.GetCutEventNum() : 0;
        }

        /// <summary>
        /// Shows or hides every actor of the given team, whether or not it is part of a running
        /// cutscene.
        /// </summary>
        public void ActiveActors(TeamID teamID, bool active)
        {
            var actors = teamID == TeamID.Player ? players : rivals;
            for(int i = 0; i < actors.Length; ++i)
            {
                actors[i].gameObject.SetActive(active);
            }
        }

        public void ActiveActorOfCameraTargetTeam(bool active)
        {
            // Acts on the team the camera currently follows, taken from targetTeamID.
            var actors = targetTeamID == TeamID.Player ? players : rivals;
            for (int i = 0; i < actors.Length; ++i)
            {
                actors[i].gameObject.SetActive(active);
            }
        }

        public bool NoneActiveTeam()
        {
            // Returns true as soon as any actor of the followed team is inactive in the hierarchy,
            // and false only when all of them are active; an empty team gives false.
            bool result = true;
            var team = targetTeamID == TeamID.Player ? players : rivals;
            for (int i = 0; i < team.Length; i++)
            {
                result = team[i].gameObject.activeInHierarchy;
                if(!result) return true;
            }
            return false;
        }

        private void OnDestroy()
        {
            // Cutscenes and loaded data are released before the actors they reference.
            ReleaseCutscene();
            ReleaseAllActors();

            Data = null;
            
            loadedPlayerKillerTrickList.Clear();
            loadedPlayerKillerTrickList = null;
        }

        /// <summary>
        /// Players are removed with Destroy, while the loaded cutscene data uses DestroyImmediate.
        /// </summary>
        private void ReleaseCutscene()
        {
            if (mainCutscene != null)
            {
                if (mainCutscene.gameObject != null)
                {
                    Destroy(mainCutscene.gameObject);
                }
                mainCutscene = null;
            }

            if (killerTrickCutscene != null)
            {
                if (killerTrickCutscene.gameObject != null)
                {
                    Destroy(killerTrickCutscene.gameObject);
                }
                killerTrickCutscene = null;
            }
            
            // Unity's bool conversion is false for both null and destroyed objects, so only live
            // data is destroyed.
            if(danceData)
            {
                DestroyImmediate(danceData.gameObject);
                danceData = null;
            }
            if(openingDemoData)
            {
                DestroyImmediate(openingDemoData.gameObject);
                openingDemoData = null;
            }
            if(winEndingData)
            {
                DestroyImmediate(winEndingData.gameObject);
                winEndingData = null;
            }
            if(loseEndingData)
            {
                DestroyImmediate(loseEndingData.gameObject);
                loseEndingData = null;
            }
            // The keys are copied to an array first, because the loop assigns dictionary entries,
            // which an active enumerator would not allow.
            if(playerKillerTrickList != null && playerKillerTrickList.Count > 0)
            {
                var keys = playerKillerTrickList.Keys.ToArray();
                for(int i = 0; i < keys.Length; ++i)
                {
                    if(playerKillerTrickList[keys[i]])
                    {
                        DestroyImmediate(playerKillerTrickList[keys[i]].gameObject);
                        playerKillerTrickList[keys[i]] = null;
                    }
                }
                playerKillerTrickList.Clear();
            }
            playerKillerTrickList = null;
            if(rivalKillerTrick)
            {
                DestroyImmediate(rivalKillerTrick.gameObject);
                rivalKillerTrick = null;
            }
        }

        private void ReleaseAllActors()
        {
            ReleaseActors(players);
            ReleaseActors(rivals);

            players = null;
            rivals = null;
        }

        private void ReleaseActors(Actor[] actors)
        {
            if(actors == null) { return; }

            // Walks TeamManager.MemberNum slots rather than the array length, so each array must
            // have at least that many entries. It destroys every actor object present and clears
            // its slot.
            for (int i = 0; i < TeamManager.MemberNum; i++)
            {
                if (actors[i] != null && actors[i].gameObject != null)
                {
                    Destroy(actors[i].gameObject);
                }
                actors[i] = null;
            }
            actors = null;
        }

    }
}
