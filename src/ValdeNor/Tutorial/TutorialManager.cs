/*
 * Runs the first-play tutorial as a scripted list of steps on top of the dance battle and gacha
 * scenes. Once a logged-in user with an unfinished tutorial reaches Progress 2, MakeData fills
 * danceTutorialData through the underscore builders and records jump labels in labelDic. From then
 * on OnSceneLoaded hooks each DanceBattle, Gacha or GachaResult scene as it loads. Steps run as
 * chained observables from the shared stepIndex: Next runs a group when a demo or gacha state
 * arrives, and ObserveDance runs one when the dance clock reaches a step's time. Button answers in
 * character messages can move the dance clock and stepIndex to a labelled step. Name entry, team
 * choice and progress updates are network requests that raise Progress, and EndTutorial finishes
 * with a download, an end request and a move to Home.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;

using DG.Tweening;

using CRI.Adx2;

using VELBEVEX.Excel;
using VELBEVEX.Network;
using VELBEVEX.AssetBundle;

using Game.Require;

using ValdeNor.UI;
using ValdeNor.Database;
using ValdeNor.DanceBattle;
using ValdeNor.Gacha;
using ValdeNor.LocalizeText;
using ValdeNor.Team;
using ValdeNor.User;
using ValdeNor.Scenario;
using ValdeNor.Download;

namespace ValdeNor.Tutorial
{
	public partial class TutorialManager : DontDestroy<TutorialManager>
	{
		/// <summary>
		/// Progress values written from outside the step script. FinishCompleteReward is reached
		/// once the clear-reward card is taken; a start at this value resumes at "CardResult".
		/// </summary>
		public enum Type
		{
			FinishCompleteReward = 11,
		}

		/// <summary>
		/// Progress values others wait for. GACHA_CONTENT is the last battle checkpoint
		/// (_CheckPoint(9)), after which the battle hands over to the gacha.
		/// </summary>
		public enum TutorialProgress
		{
			GACHA_CONTENT = 9,
		}

		/// <summary>
		/// Ordered step script built by MakeData, so call order is run order; a step's
		/// toBeContinued flag tells Next and DoSteps to run the following step in the same chain.
		/// </summary>
		private readonly List<DanceTutorialStep> danceTutorialData = new List<DanceTutorialStep>();
		/// <summary>
		/// Maps a jump label to the index of the step that carries it. _Pause and _CharaMessage
		/// store the index of the step they just added, and a repeated label keeps the later index.
		/// </summary>
		private readonly Dictionary<string, int> labelDic = new Dictionary<string, int>();
		/// <summary>
		/// UI elements that FocusUI can pull forward, keyed by the id they register under.
		/// </summary>
		private readonly Dictionary<string, TutorialUI> tutorialUIs = new Dictionary<string, TutorialUI>();
		
		[SerializeField]
		private TutorialView view;

		/// <summary>
		/// Index of the next step to run. Next leaves it one past the group it ran. DoSteps leaves
		/// it on the group's last step, and ObserveDance moves it on when the chain completes.
		/// SetTime and ObserveGacha set it directly.
		/// </summary>
		private int stepIndex;
		private float currDanceTime;

		/// <summary>
		/// Navigation pages, loaded once by LoadNaviData; GetNaviList reads it without a null
		/// check, so it must be loaded first.
		/// </summary>
		private FirstTransitData naviData;
		/// <summary>
		/// Scenario lines, reloaded by LoadScenario on each watched scene load; when this is null,
		/// CharacterMessageCore shows empty text.
		/// </summary>
		private ScenarioData scenarioData;

		/// <summary>
		/// Handler for a tap on the caption. It and the two button handlers are disposed before a
		/// new message subscribes and again in EndMessage, so one click ends only the message that
		/// is showing.
		/// </summary>
		private IDisposable messageDisposer;
		private bool isMessagePlaying;
		/// <summary>
		/// Subscription to the DoSteps chain started by ObserveDance. SetTime disposes it, so the
		/// cancelled chain's completion cannot advance stepIndex past the jump target.
		/// </summary>
		private IDisposable stepDisposer;
		private IDisposable danceDisposer;
		private IDisposable gachaDisposer;
		/// <summary>
		/// Looping wait sound started by the pause steps. The matching resume stops and clears it,
		/// and OnDestroy and OnApplicationPause also act on it.
		/// </summary>
		private PlayInfo waitBgm;

		private IDisposable okButtonDisposer;
		private IDisposable cancelButtonDiposer;

		private bool forceFire;

		/// <summary>
		/// BGM volume saved by FadeOut so that FadeIn can restore it.
		/// </summary>
		private float bgmVolume = 1.0f;

		/// <summary>
		/// Tutorial progress as known here: Reset waits for 2, NameInput sets 3 and TeamSelect sets
		/// 4. CheckPoint steps carry the values 6 to 9, and ObserveGacha treats 11 as the reward
		/// card already taken.
		/// </summary>
		public int Progress { get; set; }
		public int SelectedTeam { get; private set; }
		public bool IsPauseDance { get; set; }

		/// <summary>
		/// A second registration under the same id replaces the first after a warning, instead of
		/// throwing as Dictionary.Add would.
		/// </summary>
		public void Register(string id, TutorialUI ui)
		{
			if (tutorialUIs.ContainsKey(id))
			{
				Debug.LogWarning("TutorialManager.Regist(): 既に " + id + " が登録されています。");
				tutorialUIs[id] = ui;
				return;
			}

			tutorialUIs.Add(id, ui);
		}

		/// <summary>
		/// Removing an id that is not registered does nothing.
		/// </summary>
		public void Unregister(string id)
		{
			tutorialUIs.Remove(id);
		}

		void Start()
		{
		}

		/// <summary>
		/// Disposes the current run, then waits for login. Set-up happens only if, on the first
		/// logged-in frame, the tutorial is unfinished and Progress is non-zero, and even then only
		/// once Progress reaches 2.
		/// </summary>
		public void Reset()
		{
			Dispose();

			this.UpdateAsObservable()
				.Where(_ => User.User.IsLogin)
				.Take(1)
				.Where(_ => (!User.User.IsTutorialEnd) && (Progress != 0))
				.ContinueWith(_ => this.UpdateAsObservable())
				.Where(_ => Progress >= 2)
				.Take(1)
				.Subscribe(_ =>
				{
					stepIndex = 0;
					MakeData();
					LoadNaviData();

					// From here every scene load goes through OnSceneLoaded; TerminateTutorial and
					// Dispose unhook it again.
					SceneManager.sceneLoaded += OnSceneLoaded;
					SoundManager.LoadCueSheet("VOICE_PART", null);
				});
		}

		/// <summary>
		/// Loads the navigation table once; if naviData is already set, nothing happens. Otherwise
		/// it waits for the first frame on which Resources loading is in use or the asset loader is
		/// initialised, then loads asynchronously. A load error is only logged and leaves naviData
		/// null.
		/// </summary>
		public void LoadNaviData()
		{
			Debug.LogWarning("LoadNaviData()");

			if (naviData == null)
			{
				this.UpdateAsObservable()
					.Where(_ => (AssetBundleConfig.LoadType == LoadType.ResourcesLoad) || AssetLoader.IsInitialized)
					.Take(1)
					.Subscribe(_ =>
					{
						AssetLoader.LoadAsObservable<FirstTransitData>("Tutorial/TutorialNavi", "TutorialNavi")
							.Subscribe(_data => naviData = _data, ex => Debug.LogError(ex.Message))
							.AddTo(this.gameObject);
					})
					.AddTo(this.gameObject);
			}
		}

		/// <summary>
		/// Returns the pages of one navi scene name in PageID order; for example, pages stored as
		/// 3, 1, 2 come back as 1, 2, 3.
		/// </summary>
		List<FirstTransitData.Param> GetNaviList(string naviName)
		{
			var ret = new List<FirstTransitData.Param>();

			var list = naviData.param.Where(p => p.SceneName == naviName).ToList();
			list.Sort((l, r) => (l.PageID - r.PageID));

			foreach (var param in list)
			{
				ret.Add(param);
			}

			return ret;
		}

		/// <summary>
		/// Step builders each create a step asset, fill its fields and append it to
		/// danceTutorialData. A pause with a positive time is what ObserveDance waits for. A pause
		/// with a jump label also becomes a target for button jumps.
		/// </summary>
		void _Pause(float time, bool toBeContinued = true, string jumpLabel = null)
		{
			var p = ScriptableObject.CreateInstance<Pause>();
			p.time = time;
			p.type = DanceTutorialType.Pause;
			p.toBeContinued = toBeContinued;
			p.label = jumpLabel;

			danceTutorialData.Add(p);

			if (!jumpLabel.IsNullOrEmpty())
			{
				labelDic[jumpLabel] = danceTutorialData.Count - 1;
			}
		}

		/// <summary>
		/// Unlike most builders, toBeContinued defaults to false here, so a resume ends its group
		/// unless it is told otherwise.
		/// </summary>
		void _Resume(bool countDown = true, bool toBeContinued = false)
		{
			var p = ScriptableObject.CreateInstance<Resume>();
			p.type = DanceTutorialType.Resume;
			p.countDown = countDown;
			p.toBeContinued = toBeContinued;

			danceTutorialData.Add(p);
		}

		/// <summary>
		/// okTime and cancelTime default to -1, which EndMessage treats as no jump; a value of 0 or
		/// more, together with its jump label, moves the dance there. jumpLabel marks this step as
		/// a jump or gacha entry point, and delay holds the mask for that many seconds first.
		/// </summary>
		void _CharaMessage(
			int charaId,
			string id,
			int faceId,
			string okLabel = null,
			string cancelLabel = null,
			bool toBeContinued = true,
			float time = 0,
			float okTime = -1,
			float cancelTime = -1,
			string okJumpLabel = null,
			string cancelJumpLabel = null,
			string jumpLabel = null,
			float delay = 0)
		{
			var p = ScriptableObject.CreateInstance<CharaMessage>();

			p.type = DanceTutorialType.CharaMessage;
			p.id = id;
			p.time = time;
			p.charaId = charaId;
			p.faceId = faceId;
			p.toBeContinued = toBeContinued;
			p.okLabel = okLabel;
			p.cancelLabel = cancelLabel;
			p.okTime = okTime;
			p.cancelTime = cancelTime;
			p.okJumpLabel = okJumpLabel;
			p.cancelJumpLabel = cancelJumpLabel;
			p.delay = delay;
			danceTutorialData.Add(p);

			if (!jumpLabel.IsNullOrEmpty())
			{
				labelDic[jumpLabel] = danceTutorialData.Count - 1;
			}
		}

		void _HideMessage(bool toBeContinued = true)
		{
			var p = ScriptableObject.CreateInstance<HideMessage>();
			p.type = DanceTutorialType.HideMessage;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _NaviDialog(string id, bool alwaysShowButton = false, bool toBeContinued = true)
		{
			var p = ScriptableObject.CreateInstance<NaviDialog>();

			p.type = DanceTutorialType.NaviDialog;
			p.id = id;
			p.alwaysShowButton = alwaysShowButton;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _ConfirmDialog(
			string title,
			string message,
			string okLabel,
			string cancelLabel,
			bool toBeContinued = true)
		{
			var p = ScriptableObject.CreateInstance<ConfirmDialog>();
			p.type = DanceTutorialType.ConfirmDialog;
			p.title = title;
			p.message = message;
			p.okLabel = okLabel;
			p.cancelLabel = cancelLabel;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _RivalKillerTrick(float time, bool toBeContinued)
		{
			var p = ScriptableObject.CreateInstance<RivalKillerTrick>();
			p.type = DanceTutorialType.RivalKillerTrick;
			p.time = time;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _PlayerKillerTrick(float time, bool toBeContinued)
		{
			var p = ScriptableObject.CreateInstance<PlayerKillerTrick>();
			p.type = DanceTutorialType.PlayerKillerTrick;
			p.time = time;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _FocusUI(string id, string id2, bool toBeContinued, float time = 0, bool mask = true, Vector2? position = null, Vector3? rotation = null)
		{
			var p = ScriptableObject.CreateInstance<FocusUI>();

			p.type = DanceTutorialType.FocusUI;
			p.id = id;
			p.id2 = id2;
			p.toBeContinued = toBeContinued;
			p.time = time;
			p.mask = mask;
			p.position = position;
			p.rotation = rotation;

			danceTutorialData.Add(p);
		}

		void _PauseOpening(bool toBeContinued)
		{
			var p = ScriptableObject.CreateInstance<PauseOpening>();
			p.type = DanceTutorialType.PauseOpening;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _ResumeOpening(bool toBeContinued)
		{
			var p = ScriptableObject.CreateInstance<ResumeOpening>();
			p.type = DanceTutorialType.ResumeOpening;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _PauseEnding(bool toBeContinued)
		{
			var p = ScriptableObject.CreateInstance<PauseEnding>();
			p.type = DanceTutorialType.PauseEnding;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _ResumeEnding(bool toBeContinued)
		{
			var p = ScriptableObject.CreateInstance<ResumeEnding>();
			p.type = DanceTutorialType.ResumeEnding;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		void _SelectCard(bool toBeContinued)
		{
			var p = ScriptableObject.CreateInstance<SelectCard>();
			p.type = DanceTutorialType.SelectCard;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		/// <summary>
		/// Only builder that leaves toBeContinued unset, so the step keeps the asset's default.
		/// </summary>
		void _EndTutorial()
		{
			var p = ScriptableObject.CreateInstance<EndTutorial>();
			p.type = DanceTutorialType.EndTutorial;
			danceTutorialData.Add(p);
		}

		/// <summary>
		/// progress is the value this step stands for; toBeContinued still decides whether the
		/// group goes on, as with CheckPoint(9, false) ending the battle part of the script.
		/// </summary>
		void _CheckPoint(int progress, bool toBeContinued = true)
		{
			var p = ScriptableObject.CreateInstance<CheckPoint>();
			p.type = DanceTutorialType.CheckPoint;
			p.progress = progress;
			p.toBeContinued = toBeContinued;
			danceTutorialData.Add(p);
		}

		/// <summary>
		/// Sends an update only when it would raise Progress, and sets Progress only after the
		/// request emits. For example, with Progress 6, UpdateProgress(6) completes at once with no
		/// request, while UpdateProgress(7) waits for the server.
		/// </summary>
		public IObservable<Unit> UpdateProgress(int progress)
		{
			if (Progress < progress)
			{
				var cp = new TutorialUpdateProgress(progress);
				return cp.OnRequestAsObservable()
					.Do(_ =>
					{
						Progress = progress;
					})
					.AsUnitObservable();
			}

			return Observable.ReturnUnit();
		}

		/// <summary>
		/// Asks for a name and rejects it locally when CheckTag flags it. Otherwise it sends the
		/// name and sets Progress to 3 on success.
		/// </summary>
		public IObservable<Unit> NameInput()
		{
			return view.NameInput()
				.Do(name =>
				{
					// Throwing inside Do turns the name into an error on the stream. The Catch
					// below receives it, and since it is not a NetworkException, it is passed on
					// to the subscriber.
					if (InputStringUtility.CheckTag(name))
					{
						throw new System.FormatException("ユーザー名が正しく設定されていません");
					}
				})
				.ContinueWith(name =>
				{
					var nu = new TutorialNameEntry(name);
					return nu.OnRequestAsObservable().AsUnitObservable();
				})
				.Do(_ =>
				{
					Debug.Log("InputName succeeded.");
					Progress = 3;
				})
				.Catch<Unit, Exception>(ex =>
				{
					if (ex is NetworkException)
					{
						var ne = ex as NetworkException;
						// Error 1101 at level Others shows the server message and then restarts
						// name entry. Warning-level errors show a not-connected message and
						// restart as well. Any other error is passed on to the subscriber.
						if ((ne.ErrorLevel == ErrorLevel.Others) && (ne.ErrorCode == 1101))
						{
							var popup = DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
							return popup.Open("Network Error", ex.Message, LocalizeTextManager.GetText(TextType.Common.Confirm))
								.ContinueWith(_ =>
								{
									return NameInput();
								}).AsUnitObservable();
						}
						else if (ne.ErrorLevel == ErrorLevel.Warning)
						{
							var popup = DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
							var message = LocalizeTextManager.GetText(TextType.NetworkError.NotConnected);
							return popup.Open("Network Error", message, LocalizeTextManager.GetText(TextType.Common.Close))
								.ContinueWith(_ =>
								{
									return NameInput();
								}).AsUnitObservable();
						}
					}
					return Observable.Throw<Unit>(ex);
				});
		}

		/// <summary>
		/// Lets the user pick a team, confirms the choice, stores it as the favourite and raises
		/// server progress to 4. The navi dialog yields a zero-based index into teamName, while the
		/// server and TeamManager get index + 1, so picking the third entry sends team 3.
		/// </summary>
		public IObservable<Unit> TeamSelect(bool first = true)
		{
			var naviList = GetNaviList("TeamSelect");
			var confirmed = false;

			var teamName = new string[] { "メリーパニック", "エトワール", "シアターベル", "三千世界", "TOXIC" };
			
			return view.NaviDialog(naviList, true, first)
				.Do(team =>
				{
					SelectedTeam = team;
				})
				.ContinueWith(team =>
				{
					return view.ConfirmDialog("確認",
						"「" + teamName[team] + "」をコーチしますか？\n\n※ダンキラで使用するダンサーは、チュートリアル後いつでも変更できます。",
						"はい",
						"いいえ");
				})
				.ContinueWith(x =>
				{
					// Only an answer of 1 counts as confirmation. A decline reruns the flow
					// recursively with first set to false. This call's confirmed stays false, so
					// it skips the two requests below while the nested call makes them, and its
					// final Do writes the same values again.
					confirmed = x == 1;
					return confirmed ? Observable.ReturnUnit() : TeamSelect(false);
				})
				.ContinueWith(_ =>
				{
					if (!confirmed) return Observable.ReturnUnit();
					var tf = new TeamFavorite(SelectedTeam + 1);
					return tf.OnRequestAsObservable().AsUnitObservable();	
				})
				.ContinueWith(_ =>
				{
					if (!confirmed) return Observable.ReturnUnit();
					var cp = new TutorialUpdateProgress(4);
					return cp.OnRequestAsObservable().AsUnitObservable();
				})
				.Do(_ =>
				{
					Progress = 4;
					TeamManager.Instance.FavoriteTeamID = SelectedTeam + 1;
				})
				.AsUnitObservable();
		}

		/// <summary>
		/// Shows the pages of one navi scene; naviData must already be loaded.
		/// </summary>
		public IObservable<Unit> NaviDialog(string naviName, bool alwaysShowButton = true)
		{
			var naviList = GetNaviList(naviName);

			return view.NaviDialog(naviList, alwaysShowButton, true)
				.AsUnitObservable();
		}

		public IObservable<Unit> ConfirmDialog(string title, string message, string okLabel, string cancelLabel)
		{
			return view.ConfirmDialog(title, message, okLabel, cancelLabel)
				.AsUnitObservable();
		}

		/// <summary>
		/// Changes to Menu with the Gacha scene passed along. When Gacha loads, OnSceneLoaded
		/// starts ObserveGacha.
		/// </summary>
		public void _Gacha()
		{
			DontDestroy<SceneManage.SceneLoader>.Instance.ChangeScene(SceneManage.Scene.Scenes.Menu, null,
				new[] { SceneManage.Scene.Scenes.Gacha }
			);
		}

		/// <summary>
		/// Completes only after scenarioData has been replaced, so subscribers can read it straight
		/// away.
		/// </summary>
		public IObservable<Unit> LoadScenario()
		{
			return AssetLoader.LoadAsObservable<ScenarioData>(
				"Scenario/Tutorial/tu001_002"
				)
				// ダウンロードしたバンドルになければアプリ内の Resources から読む（バンドルと同じく次のフレームで）
				.Catch((AssetBundleException ex) => Observable.NextFrame().Select(_ => Resources.Load<ScenarioData>("Scenario/Tutorial/tu001_002")))
				.Do(res => scenarioData = res)
				.AsUnitObservable();
		}

		/// <summary>
		/// Runs on every scene load while hooked. The scenario is reloaded before the scene is
		/// wired in, so the messages in the new scene have their text.
		/// </summary>
		void OnSceneLoaded(UnityEngine.SceneManagement.Scene nextScene, LoadSceneMode mode)
		{
			if (nextScene.name == "DanceBattle")
			{
				LoadScenario()
					.Subscribe(_ =>
					{
						// The root object named like the scene holds that scene's main component.
						var danceObject = nextScene.GetRootGameObjects()
						.Where(o => o.name == "DanceBattle").First();

						if (danceObject != null)
						{
							LogColor(danceObject.name + " found. " + Time.time, "green");
							var danceMain = danceObject.GetComponent<DanceBattleMain>();
							// Prepares the battle for the tutorial: rival killer tricks are off,
							// icons stay hidden until PlayerKillerTrick shows them, and the
							// tutorial view moves to the Popup layer.
							danceMain.SetAddValues(new int[] {1, 1, 1, 0});
							danceMain.ForbiddenRivalKillerTrick = true;
							danceMain.ShowIcons(false);
							view.ChangeLayer("Popup");

							ObserveDanceBattle(danceMain);
						}
					});
			}
			else if ((nextScene.name == "Gacha") || (nextScene.name == "GachaResult"))
			{
				LoadScenario()
					.Subscribe(_ =>
					{
						var gachaObject = nextScene.GetRootGameObjects()
						.Where(o => o.name == nextScene.name).First();

						if (gachaObject != null)
						{
							LogColor(nextScene.name + " found.", "green");
							ObserveGacha(nextScene.name);
						}
					});
			}
		}

		void ObserveGacha(string name)
		{
			// The entry step comes from the scene name, through the Gacha or GachaResult label.
			stepIndex = labelDic[name];

			// Progress 11 means the clear-reward card was already taken, so the gacha part resumes
			// at the CardResult line instead.
			if (Progress == 11)
			{
				stepIndex = labelDic["CardResult"];
			}
			
			SafeDispose(ref gachaDisposer);
			// Each Top or Result state runs the next group of steps from stepIndex.
			gachaDisposer = GachaManager.Instance.GachaStateAsObservable()
				.Subscribe(state =>
				{
					LogColor(state.ToString(), "yellow");
					switch (state)
					{
					case GachaStateType.Top:
					case GachaStateType.Result:
						Next();
						break;
					}
				});
		}

		/// <summary>
		/// Chains steps from stepIndex in sequence. It always adds the current step, keeps going
		/// while the step just added has toBeContinued, and leaves stepIndex one past the last step
		/// added. For example, at the opening demo with stepIndex 0 it chains PauseOpening, the
		/// nine opening lines, HideMessage and ResumeOpening, whose false flag stops it, and
		/// stepIndex ends on the Pause(0.1f) that follows.
		/// </summary>
		void Next()
		{
			LogColor("Next()", "green");
			IObservable<Unit> stepObservable = Observable.ReturnUnit();

			do
			{
				stepObservable = stepObservable.ContinueWith(MakeStep(stepIndex));
				LogColor("stepIndex: " + stepIndex, "green");
				// Past the end, MakeStep has added a no-op, and the loop stops before reading
				// beyond the list.
				if (stepIndex >= danceTutorialData.Count)
				{
					break;
				}
			} while (danceTutorialData[stepIndex++].toBeContinued);
			
			stepObservable.Subscribe();
		}

		/// <summary>
		/// Steps at the opening and ending demos run through Next. Everything in between runs by
		/// time through ObserveDance, which is checked every frame while a battle exists.
		/// </summary>
		void ObserveDanceBattle(DanceBattleMain danceMain)
		{
			danceMain.DanceStateAsObservable()
				.Subscribe(state =>
				{
					switch (state)
					{
					case DanceBattleState.OpeningDemo:
					case DanceBattleState.EndingDemo:
						Next();
						break;

					// Entering the player killer trick returns any UI pulled forward by FocusUI
					// and clears the mask.
					case DanceBattleState.PlayerKillerTrick:
						view.BackUI();
						view.HideMask();
						break;
					}
				});

			danceDisposer = this.UpdateAsObservable()
				.Where(_ => DanceBattleUtility.DanceBattle != null)
				.Subscribe(_ => ObserveDance());
		}

		void LogColor(string message, string color)
		{
			Debug.Log("<color=" + color + ">" + message + "</color>");
		}

		/// <summary>
		/// Each frame, if the step at stepIndex has a positive time that the dance clock has
		/// reached, the group starting there runs through DoSteps. For example, after a jump to the
		/// KillerTrick label at time 46, its Pause(46.01f) fires on the first frame with
		/// ElapsedTime of at least 46.01.
		/// </summary>
		void ObserveDance()
		{
			currDanceTime = DanceBattleUtility.DanceBattle.ElapsedTime;

			if (danceTutorialData.Count <= stepIndex)
			{
				LogColor("end", "red");
				return;
			}
			
			// Steps with time 0 never start here; they run only inside a group.
			if ((danceTutorialData[stepIndex].time > 0) &&
				(danceTutorialData[stepIndex].time <= currDanceTime))
			{
				// stepIndex moves past the group only once the whole chain has completed.
				stepDisposer = DoSteps().Subscribe(_ =>
				{
					++stepIndex;
				});
			}
		}

		/// <summary>
		/// Chains the step at stepIndex and the following ones while each has toBeContinued,
		/// stopping at the list's last step. Unlike Next, it leaves stepIndex on the group's final
		/// step. For example, the Pause(49) group runs its lines, the navi dialog, CheckPoint(8)
		/// and Resume, and stops at PlayerKillerTrick(49.05f), whose flag is false.
		/// </summary>
		IObservable<Unit> DoSteps()
		{
			IObservable<Unit> retObservable = Observable.ReturnUnit();

			retObservable = retObservable.ContinueWith(MakeStep(stepIndex));
			while ((stepIndex < (danceTutorialData.Count - 1)) && danceTutorialData[stepIndex].toBeContinued)
			{
				++stepIndex;
				retObservable = retObservable.ContinueWith(MakeStep(stepIndex));
			}

			return retObservable;
		}

		/// <summary>
		/// An index past the end yields a step that completes at once; otherwise the step asset
		/// builds its own action from this manager.
		/// </summary>
		Func<Unit, IObservable<Unit>> MakeStep(int index)
		{
			Func<Unit, IObservable<Unit>> ret = _ => Observable.ReturnUnit();
			
			if (danceTutorialData.Count <= index)
			{
				return ret;
			}

			var d = danceTutorialData[index];

			return d.MakeStep(this);
		}

		/// <summary>
		/// Pauses the battle and starts the looping wait sound; IsPauseDance stays true until
		/// ResumeDance.
		/// </summary>
		public IObservable<Unit> PauseDance()
		{
			IsPauseDance = true;
			
			Debug.Log("<color=green>PauseDance()</color>");
			DanceBattleUtility.DanceBattle.IsPause = true;
			DanceBattleUtility.DanceBattle.OnPause();

			waitBgm = SoundManager.PlaySe("SE_TUTORIAL_WAIT2");
			return Observable.ReturnUnit();
		}

		/// <summary>
		/// With countDown, the battle resumes through OnResumePrepare, otherwise at once through
		/// OnResume. Either way, the wait sound from PauseDance stops.
		/// </summary>
		public IObservable<Unit> ResumeDance(bool countDown)
		{
			Debug.Log("<color=green>ResumeDance()</color>");
			if (countDown)
			{
				DanceBattleUtility.DanceBattle.OnResumePrepare();
			}
			else
			{
				DanceBattleUtility.DanceBattle.OnResume();
			}

			if (waitBgm != null)
			{
				SoundManager.Stop(waitBgm);
				waitBgm = null;
			}

			IsPauseDance = false;

			return Observable.ReturnUnit();
		}

		/// <summary>
		/// Disposes and clears a subscription field, so a later call finds null and does nothing.
		/// </summary>
		public void SafeDispose(ref IDisposable disposer)
		{
			if (disposer != null)
			{
				disposer.Dispose();
				disposer = null;
			}
		}

		/// <summary>
		/// With a delay, the mask shows for that many seconds before the line appears; the Gacha
		/// entry line, for example, waits 1 second.
		/// </summary>
		public IObservable<Unit> CharacterMessage(CharaMessage step)
		{
			if (step.delay > 0)
			{
				view.ShowMask(0);
			}

			return Observable.Timer(TimeSpan.FromSeconds(step.delay))
				.ContinueWith(_ =>
				{
					return CharacterMessageCore(step);
				});
		}

		/// <summary>
		/// Shows the line stored under step.id in the tutorial scenario (name, text, voice) with
		/// the character's portrait. Without button labels it ends on a tap of the caption; with
		/// them it ends on OK or Cancel, and a chosen time of 0 or more first moves the dance
		/// clock there and continues from the matching jump label.
		/// </summary>
		IObservable<Unit> CharacterMessageCore(CharaMessage step)
		{
			var result = new Subject<Unit>();
			// A missing scenario or id leaves the name as the CharaId enum name and the text
			// empty, and plays no voice.
			var param = scenarioData != null ? scenarioData.Find(step.id) : null;
			var charaName = (param != null) && !param.GetArg(0).IsNullOrEmpty() ? param.GetArg(0) : ((CharaId)step.charaId).ToString();

			view.ShowMessageArea();
			view.ShowName(charaName);
			view.ShowMessage(param != null ? param.GetArg(1) : string.Empty);
			view.ShowChara(step.charaId, step.faceId).Subscribe().AddTo(this.gameObject);

			if ((param != null) && !param.GetArg(2).IsNullOrEmpty())
			{
				SoundManager.PlayVoice(param.GetArg(2));
			}

			isMessagePlaying = true;
			var captionPanel = view.captionPanel;
			// With no button labels, a tap on the caption ends the line; First keeps a second tap
			// from ending a later line.
			if (step.okLabel.IsNullOrEmpty() && step.cancelLabel.IsNullOrEmpty())
			{
				view.HideButtons();
				SafeDispose(ref messageDisposer);
				messageDisposer = captionPanel.button.OnClickAsObservable()
					.First()
					.Subscribe(_ => EndMessage(result, -1, null));
			}
			else
			{
				view.ShowButtons(step.okLabel, step.cancelLabel);
				// The old button handlers are dropped first, so a click cannot end this line with
				// the previous line's jump.
				SafeDispose(ref okButtonDisposer);
				SafeDispose(ref cancelButtonDiposer);
				okButtonDisposer = captionPanel.okButton.OnClickAsObservable()
					.First()
					.Subscribe(_ => EndMessage(result, step.okTime, step.okJumpLabel));
				cancelButtonDiposer = captionPanel.cancelButton.OnClickAsObservable()
					.First()
					.Subscribe(_ => EndMessage(result, step.cancelTime, step.cancelJumpLabel));
			}

			return result.AsObservable();
		}

		/// <summary>
		/// Ends the current line. A jump moves the dance first, which cancels the running chain,
		/// so the completion then reaches only a chain started by Next.
		/// </summary>
		void EndMessage(Subject<Unit> result, float time, string jumpLabel)
		{
			SafeDispose(ref messageDisposer);
			SafeDispose(ref okButtonDisposer);
			SafeDispose(ref cancelButtonDiposer);
			isMessagePlaying = false;
			view.HideButtons();

			if ((time >= 0) && !jumpLabel.IsNullOrEmpty() && labelDic.ContainsKey(jumpLabel))
			{
				view.HideMessageArea();
				view.HideMask();
				SetTime(time, labelDic[jumpLabel]);
			}

			result.OnNext(Unit.Default);
			result.OnCompleted();
		}

		/// <summary>
		/// Moves the dance clock to time and makes index the next step. The running DoSteps chain
		/// is disposed first so that its completion cannot add one to the new index. Notes, score,
		/// combo, BPM display and forced ids are reset, and playback resumes.
		/// </summary>
		public void SetTime(float time, int index)
		{
			var danceMain = DanceBattleUtility.DanceBattle;
			var prevTime = danceMain.ElapsedTime;
			SafeDispose(ref stepDisposer);
			stepIndex = index;

			danceMain.SetDanceTime(time);
			danceMain.ShowIcons(false);
			danceMain.OnResume();
			danceMain.ResetNotesSheet();
			danceMain.ResetScore();
			danceMain.ResetCombo();
			danceMain.ResetBpmUI();
			danceMain.ClearForceIDList();

			if (time < prevTime)
			{
				danceMain.ChangeCameraTarget(TeamID.Player);
				danceMain.IsChangeTarget = true;
				danceMain.ResetFieldAttribute();
			}
		}

		public IObservable<Unit> HideMessage()
		{
			view.HideMessageArea();
			view.HideMask();
			return Observable.ReturnUnit();
		}

		/// <summary>
		/// Saves the current BGM volume and passes 0 with fadeTime to SoundManager; the stream
		/// emits after fadeTime seconds.
		/// </summary>
		public IObservable<Unit> FadeOut(float fadeTime)
		{
			bgmVolume = SoundManager.GetVolume(SoundCategory.BGM);
			SoundManager.SetVolume(SoundCategory.BGM, 0, fadeTime);

			return Observable.Timer(TimeSpan.FromSeconds(fadeTime))
				.AsUnitObservable();
		}

		/// <summary>
		/// Restores the volume saved by the last FadeOut, or 1 if there was none.
		/// </summary>
		public IObservable<Unit> FadeIn(float fadeTime)
		{
			SoundManager.SetVolume(SoundCategory.BGM, bgmVolume, fadeTime);

			return Observable.Timer(TimeSpan.FromSeconds(fadeTime))
				.AsUnitObservable();
		}

		public IObservable<Unit> RivalKillerTrick()
		{
			return Observable.ReturnUnit();
		}

		/// <summary>
		/// Shows the mask and brings back the battle icons hidden at scene setup.
		/// </summary>
		public IObservable<Unit> PlayerKillerTrick()
		{
			view.ShowMask(0);
			DanceBattleUtility.DanceBattle.ShowIcons(true);
			return Observable.ReturnUnit();
		}

		/// <summary>
		/// The opening and ending pauses share waitBgm with PauseDance: each pause overwrites it,
		/// and each resume stops and clears it.
		/// </summary>
		public IObservable<Unit> PauseOpening()
		{
			DanceBattleUtility.DanceBattle.PauseOpening();

			waitBgm = SoundManager.PlaySe("SE_TUTORIAL_WAIT1");
			return Observable.ReturnUnit();
		}

		public IObservable<Unit> ResumeOpening()
		{
			DanceBattleUtility.DanceBattle.ResumeOpening();
			
			if (waitBgm != null)
			{
				SoundManager.Stop(waitBgm);
				waitBgm = null;
			}

			return Observable.ReturnUnit();
		}

		public IObservable<Unit> PauseEnding()
		{
			DanceBattleUtility.DanceBattle.PauseEnding();
			waitBgm = SoundManager.PlaySe("SE_TUTORIAL_WAIT1");

			return Observable.ReturnUnit();
		}

		public IObservable<Unit> ResumeEnding()
		{
			DanceBattleUtility.DanceBattle.ResumeEnding();
			if (waitBgm != null)
			{
				SoundManager.Stop(waitBgm);
				waitBgm = null;
			}

			return Observable.ReturnUnit();
		}

		public IObservable<Unit> SetMusicTime(float time)
		{
			return Observable.ReturnUnit();
		}

		/// <summary>
		/// Fetches the clear-reward list from the server and completes when the card-select popup
		/// does; the Do only logs.
		/// </summary>
		public IObservable<Unit> SelectCard()
		{
			var request = new TutorialCompRewardList();

			return request.OnRequestAsObservable()
				.ContinueWith(nwData =>
				{
					return view.ShowCardSelectPopup(nwData.ResponseData.RewardList);
				})
				.Do(
					_ => { Debug.LogWarning("select onNext"); },
					ex => { Debug.LogWarning("select onError"); },
					() => { Debug.LogWarning("select onCompleted"); });
		}

		/// <summary>
		/// Pulls each non-null id forward under a mask once it is registered and its parent
		/// Animator, if any, has played to the end. It then waits for the PlayerKillerTrick dance
		/// state to put the element back. result completes for the first id that gets there.
		/// </summary>
		public IObservable<Unit> FocusUI(string[] ids, bool mask, Vector2? position = null, Vector3? rotation = null)
		{
			var result = new Subject<Unit>();

			view.ShowMask(0);

			foreach (var id in ids)
			{
				if (id == null)
				{
					continue;
				}

				// Polled each frame, because the UI may register later than this call.
				this.UpdateAsObservable()
					.Where(_ => tutorialUIs.ContainsKey(id))
					.Select(_ => tutorialUIs[id])
					.Where(ui =>
					{
						var anim = ui.gameObject.GetComponentInParent<Animator>();
						return (anim == null) || (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
					})
					.Take(1)
					.Do(ui =>
					{
						// offset2 and offset3 reset the view layer first; CenterIcon has its
						// parent HorizontalLayoutGroup disabled before it is moved.
						if ((id == "offset2") || (id == "offset3"))
						{
							view.ResetLayer();
						}
						else if (id == "CenterIcon")
						{
							var layout = ui.transform.parent.gameObject.GetComponent<HorizontalLayoutGroup>();
							if (layout != null)
							{
								layout.enabled = false;
							}
						}

						view.ShowMask(0.9f);
							
						// The mask rises to 0.9, and the element moves to the Popup layer before
						// MoveUI repositions it.
						var popupLayer = LayerMask.NameToLayer("Popup");
						ui.gameObject.layer = popupLayer;
						view.MoveUI(tutorialUIs[id].gameObject, mask, position, rotation);
					})
					.ContinueWith(ui =>
					{
						return DanceBattleUtility.DanceBattle.DanceStateAsObservable()
							.Where(state => state == DanceBattleState.PlayerKillerTrick)
							.AsUnitObservable()
							.Select(___ => ui);
					})
					.Subscribe(ui =>
					{
						{
							var anim = ui.gameObject.GetComponentInParent<Animator>();
							if (anim != null)
							{
								anim.enabled = true;
							}
						}
						
						view.BackUI();
						view.HideMask();

						// Returns the view to the Popup layer chosen at battle setup, but only
						// while a battle is present.
						if (DanceBattleUtility.DanceBattle != null)
						{
							view.ChangeLayer("Popup");
						}

						result.OnNext(Unit.Default);
						result.OnCompleted();
					})
					.AddTo(this.gameObject);
			}
			return result.AsObservable();
		}

		/// <summary>
		/// Marks the download as started in local save data, then runs the first download. When the
		/// first callback runs, the end request goes out with identifiers from the Adjust SDK and
		/// IdfvPlugin, and its response ends the tutorial, emits on the returned stream and moves
		/// to Home. The second callback changes to Title unless that scene already exists.
		/// </summary>
		public IObservable<Unit> EndTutorial()
		{
			var ret = new Subject<Unit>();

			var tutorialSaveData = VELBEVEX.JsonSaveData<TutorialSaveData>.Load();
			tutorialSaveData.IsDownloadStarted = true;
			tutorialSaveData.Save();

			DontDestroy<DownloadManager>.Instance.Download(DownloadType.First, delegate
			{
				var request = new TutorialEnd("ダミーネーム", com.adjust.sdk.Adjust.getAdid(), IdfvPlugin.GetIdfv());
				request.OnRequestAsObservable<TutorialEnd>()
					.Subscribe(_ =>
					{
						TerminateTutorial();
						User.User.IsTutorialEnd = true;
						ret.OnNext(Unit.Default);
						ret.OnCompleted();
						GetUserInfoAndGoToHome();
					})
					.AddTo(this.gameObject);
			},
			delegate
			{
				if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
				{
					DontDestroy<SceneManage.SceneLoader>.Instance.ChangeScene(SceneManage.Scene.Scenes.Title, null, null);
				}
			});
			return ret.AsObservable();
		}

		/// <summary>
		/// Refreshes user info and updates the name shown by Menu when Menu is current, then opens
		/// Home. On an error, the message is logged and Home opens anyway.
		/// </summary>
		private void GetUserInfoAndGoToHome()
		{
			User.User.UserInfo()
				.Subscribe(
					_data =>
					{
						if (DontDestroy<SceneManage.SceneLoader>.Instance.CurrentScene == SceneManage.Scene.Scenes.Menu)
						{
							var menu = DontDestroy<SceneManage.SceneLoader>.Instance.MainController as ValdeNor.Menu.Menu;
							if (menu != null)
							{
								menu.UpdateUserName();
							}
						}

						DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(SceneManage.Scene.Scenes.Home, null);
						view.HideMask();
					},
					ex =>
					{
						Debug.LogError(ex.Message);
						DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(SceneManage.Scene.Scenes.Home, null);
						view.HideMask();
					})
				.AddTo(this.gameObject);
		}

		/// <summary>
		/// Unhooks scene loads, stops the step, dance and gacha subscriptions, then resets Progress
		/// and marks the tutorial finished.
		/// </summary>
		public void TerminateTutorial()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SafeDispose(ref stepDisposer);
			SafeDispose(ref danceDisposer);
			SafeDispose(ref gachaDisposer);
			Progress = 0;
			User.User.IsTutorialEnd = true;
		}

		/// <summary>
		/// Like TerminateTutorial, but it keeps Progress and the end flag and resets the view;
		/// Reset calls it before waiting again.
		/// </summary>
		public void Dispose()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;

			view.Reset();

			SafeDispose(ref stepDisposer);
			SafeDispose(ref danceDisposer);
			SafeDispose(ref gachaDisposer);
		}

		/// <summary>
		/// Destruction stops the wait sound and ends the tutorial through TerminateTutorial.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (waitBgm != null)
			{
				SoundManager.Stop(waitBgm);
				waitBgm = null;
			}
			
			TerminateTutorial();
		}

		/// <summary>
		/// Pauses the wait sound while the application is in the background and resumes it on
		/// return.
		/// </summary>
		void OnApplicationPause(bool pause)
		{
			if (waitBgm != null)
			{
				if (pause)
				{
					SoundManager.Pause(waitBgm);
				}
				else
				{
					SoundManager.Resume(waitBgm);
				}
			}
		}

		/// <summary>
		/// Builds the step script in run order. A group ends at a step with toBeContinued false,
		/// and each pause with a time starts the next group once the dance clock reaches it.
		/// Counting from 0 on an empty list, the Gacha label lands at 68, GachaResult at 73 and
		/// CardResult at 78.
		/// </summary>
		private void MakeData()
		{
			_PauseOpening(true);

			_CharaMessage(100, "1_0", 1);
			_CharaMessage(97, "2_0", 1);
			_CharaMessage(100, "3_0", 3);
			_CharaMessage(100, "4_0", 6);
			_CharaMessage(100, "5_0", 5);
			_CharaMessage(100, "6_0", 1);
			_CharaMessage(100, "7_0", 7);
			_CharaMessage(100, "8_0", 2);
			_CharaMessage(97, "9_0", 1);
			_HideMessage();

			_ResumeOpening(false);
			_Pause(0.1f);
			_NaviDialog("Dankira");
			_CheckPoint(6);
			// OK takes no jump, so the group goes on to Resume and the NotesTap pause, whose 0.02
			// time has already passed and fires on the next frame. Cancel jumps to 46 at the
			// KillerTrick pause.
			_CharaMessage(100, "10_0", 1, "練習する", "スキップする", true, 0, -1, 46, null, "KillerTrick");
			_Resume(false);
			_Pause(0.02f, true, "NotesTap");
			_CharaMessage(100, "11_0", 5);
			_CharaMessage(100, "12_0", 5);
			_HideMessage();
			_Resume();
			_Pause(22);
			_CharaMessage(100, "13_0", 5);
			_HideMessage();
			_Resume();
			_Pause(46);
			_CheckPoint(7);
			_CharaMessage(100, "14_0", 1, "もう一度練習する", "次へ進む", true, 0, 0.01f, -1, "NotesTap");
			_CharaMessage(100, "15_0", 2);
			_Resume(false);
			_Pause(46.01f, true, "KillerTrick");
			_CharaMessage(100, "16_0", 1);
			_HideMessage();
			_Resume(false);
			_Pause(49);
			_CharaMessage(100, "17_0", 3);
			_CharaMessage(100, "18_0", 6);
			_CharaMessage(100, "19_0", 5);
			_HideMessage();
			_NaviDialog("KillerTrick");
			_CharaMessage(100, "20_0", 5);
			_HideMessage();
			_CheckPoint(8);
			// This Resume continues straight into the PlayerKillerTrick step, which closes the
			// group.
			_Resume(false, true);
			_PlayerKillerTrick(49.05f, false);
			_Pause(50.5f);
			// At 50.5 the pause, the CenterIcon focus, a resume and the offset2/offset3 focus all
			// run as one group, so the time on this focus step is not polled.
			_FocusUI("CenterIcon", null, true, 51, true, new Vector2(-40, 0), new Vector3(0, 0, -90));
			_Resume(false, true);
			_FocusUI("offset2", "offset3", false, 0, false, new Vector2(-400, -120), new Vector3(0, 0, -45));
			_Pause(70);
			_CharaMessage(100, "21_0", 2);
			_CharaMessage(100, "22_0", 5);
			_CharaMessage(100, "23_0", 1);
			_CharaMessage(100, "24_0", 7);
			_HideMessage();
			_Resume(false);
			_PauseEnding(true);
			_CharaMessage(100, "25_0", 2);
			_CharaMessage(97, "26_0", 1);
			_CharaMessage(100, "27_0", 1);
			_HideMessage();
			_ConfirmDialog("確認", "チュートリアルクリア報酬！\nガチャチケット1個獲得！", "はい", null);
			_CharaMessage(100, "28_0", 5);
			_CharaMessage(100, "29_0", 7);
			_HideMessage();
			_ResumeEnding(true);
			// Ends the battle part of the script; the steps after it run only once ObserveGacha
			// points stepIndex at a gacha label.
			_CheckPoint(9, false);
			_CharaMessage(100, "30_0", 1, null, null, true, 0, -1, -1, null, null, "Gacha", 1);
			_CharaMessage(100, "31_0", 2);
			_CharaMessage(100, "32_0", 5);
			_HideMessage();
			_FocusUI("GachaButton", null, false, 0, true, new Vector2(-100, -40), new Vector3(0, 0, -45));

			_CharaMessage(100, "33_0", 2, null, null, true, 0, -1, -1, null, null, "GachaResult");
			_CharaMessage(100, "34_0", 6);
			_CharaMessage(100, "35_0", 5);
			_HideMessage();
			_SelectCard(true);
			_CharaMessage(100, "36_0", 2, null, null, true, 0, -1, -1, null, null, "CardResult");
			_CharaMessage(100, "37_0", 7);
			_HideMessage();
			_EndTutorial();
		}
	}
}
