/*
 * Plays a CutsceneData timeline on top of the base timeline player, holding the actor controller,
 * cutscene camera, audio source and fader from its prefab. Factory methods load the data,
 * instantiate a player prefab, assign actors and then the data, and attach an end callback. With
 * an audio source, the base is given the audio time as its clock. Timed callbacks are kept in a
 * list and fired as playback moves forward past them. Pause and Resume also reach an override
 * player whose end re-places this player's actors.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

namespace ValdeNor.Cutscene
{
	
	///<summary>カットシーン再生クラス</summary>
	public class CutscenePlayer : CynoTra.TimelinePlayer<CutsceneData>, ICutscenePlayer
	{
		/// <summary>再生用定義クラス</summary>
		[SerializeField]
		private CutsceneActorController	actorController	= null;

		/// <summary>カメラ</summary>
		[SerializeField]
		private CutsceneCamera			cutsceneCamera	= null;

		/// <summary>音声プレーヤー</summary>
		[SerializeField]
		private AudioSource					audioSource	= null;

		/// <summary>再生終了時にCutscenePlayerを破棄するフラグ</summary>
		[SerializeField]
		private bool					destroyOnEnd	= false;

		/// <summary>シーン再生時間の最大値</summary>
		[SerializeField]
		private float					timeMax			= 0f;

		/// <summary>フェーダー</summary>
		[SerializeField]
		private VFX.Fader				fader			= null;

		/// <summary>優先度の高いプレイヤー</summary>
		private CutscenePlayer			overridePlayer	= null;

		/// <summary>オーディオソース取得</summary>
		public AudioSource AudioSource { get { return audioSource; } }

		/// <summary>
		/// UI関係なしで再生が終わり次第破棄
		/// </summary>
		public static CutscenePlayer Create(ActorSystem.Actor[] players, string dataName, System.Action onEnded = null)
		{
			// Creates without an enemy team.
			return Create(players, null, dataName, onEnded);
		}

		/// <summary>
		/// UI関係なしで再生が終わり次第破棄
		/// </summary>
		public static CutscenePlayer Create(
			ActorSystem.Actor[] players,
			ActorSystem.Actor[] enemies,
			string dataName,
			System.Action onEnded = null)
		{
			// Data is loaded first; if it is missing no player prefab is instantiated and null is
			// returned.
			var timelineData = LoadCutsceneData(dataName);
			if (timelineData == null) {
				return null;
			}

			var player = CreatePlayer();
			// Actors are assigned before the data; SetTimelineData then sets the display count
			// from the data.
			player.SetActors(players, enemies);
			player.SetTimelineData(timelineData);
			if (onEnded != null) {
				// Appended to the base's onEnded event, so several callers' callbacks can coexist.
				player.onEnded += onEnded;
			}
			return player;
		}

		/// <summary>キラートリック用の再生を作成</summary>
		public static CutscenePlayer CreateKillerTrick(
			ActorSystem.Actor[] players,
			string dataName,
			System.Action onEnded = null)
		{
			var timelineData = LoadCutsceneData(dataName);
			if (timelineData == null) {
				return null;
			}

			// Same steps as Create, but from the killer trick prefab and with no second team.
			var player = CreatePlayer(true);
			player.SetActors(players, null);
			player.SetTimelineData(timelineData);
			if (onEnded != null) {
				player.onEnded += onEnded;
			}
			return player;
		}

		/// <summary>シーン再生用の空を作る</summary>
		/// <returns>カットシーン再生機(必要に応じてデータ設定して使う)</returns>
		public static CutscenePlayer CreatePlayer(bool isKillerTrick = false)
		{
			if(isKillerTrick)
			{
				return CreatePlayer("Cutscene/KillerTrickPlayer");
			}
			else
			{
				// Each path is a Resources prefab that must carry a CutscenePlayer.
				return CreatePlayer("Cutscene/CutscenePlayer");
			}
		}

		/// <summary>シーンデータをセットする(同期用)</summary>
		/// <param name="player">対象</param>
		/// <param name="players">プレイヤーデータ</param>
		/// <param name="enemies">敵データ</param>
		/// <param name="timelineData">シーンデータ</param>
		/// <param name="onEnded">完了時イベント</param>
		public static void SetData(
			CutscenePlayer player,
			ActorSystem.Actor[] players,
			ActorSystem.Actor[] enemies,
			CutsceneData timelineData,
			System.Action onEnded = null)
		{
			// Same setup as the factories, for a player and data obtained separately, such as from
			// the asynchronous load.
			player.SetActors(players, enemies);
			player.SetTimelineData(timelineData);
			if (onEnded != null) {
				player.onEnded += onEnded;
			}
		}

		/// <summary>カットシーン再生用プレイヤーをプレファブから作る</summary>
		/// <returns>プレイヤーのインスタンス</returns>
		private static CutscenePlayer CreatePlayer(string prefabResourcePath)
		{
			var resource = Resources.Load<GameObject>(prefabResourcePath);
			var obj = Instantiate(resource);
			return obj.GetComponent<CutscenePlayer>();
		}

		/// <summary>カットシーンデータ取得(同期)</summary>
		/// <param name="dataName">データ名</param>
		/// <returns>CutsceneData</returns>
		public static CutsceneData LoadCutsceneData(string dataName)
		{
			// Resolves to Cutscene/CutsceneData/ followed by dataName under Resources.
			var prefab = Resources.Load<GameObject>
						(string.Format("Cutscene/{0}/{1}", "CutsceneData", dataName));

			if (prefab == null) {
				Debug.LogErrorFormat("Cutscene[{0}] no exists.", dataName);
				return null;
			}
			// The prefab is instantiated, so each call yields its own data object in the scene.
			GameObject resource = Instantiate<GameObject>(prefab);
			return resource.GetComponent<CutsceneData>();
		}

		/// <summary>カットシーンデータ取得(非同期)</summary>
		/// <param name="dataName">データ名</param>
		/// <param name="callback">返り値</param>
		public static void LoadAsyncCutsceneData(string dataName, System.Action<CutsceneData> callback)
		{
			var assetPath = string.Format("{0}/{1}/{2}", "Cutscene", "CutsceneData", dataName);
			// Loads through the asset bundle loader; the error handler is empty, so on failure the
			// callback is not invoked.
			VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<GameObject>(assetPath)
				.Subscribe((asset) =>
				{
					CutsceneData timelineData = Instantiate<GameObject>(asset).GetComponent<CutsceneData>();
					callback(timelineData);
				}, (ex) => { });
        }

		/// <summary>有効化時の処理</summary>
		protected override void OnEnable()
		{
			// 基底クラスの処理
			base.OnEnable();

			// 音声に時間合わせする
			if (audioSource) {
				// Passes the base a delegate reading the audio playback position.
				SetSynchronizer(() => audioSource.time);
			}
		}

		/// <summary>破棄時の処理</summary>
		protected override void OnDestroy()
		{
			// プレイヤーを解除
			if (overridePlayer) {
				// Unsubscribes so a later end of the override player does not call into this
				// destroyed player.
				overridePlayer.onEnded -= OnCutscenePoped;
				overridePlayer = null;
			}

			// 基底クラスの処理
			base.OnDestroy();

			CutsceneData.Release();
		}

		/// <summary>タイムラインデータ適用用</summary>
		public override void SetTimelineData(CutsceneData timelineData)
		{
			// 既にデータがセットされていたら終了処理
			if (m_timelineData) {
				// Old data is terminated before the new one is applied, so only one data object
				// stays bound.
				m_timelineData.Terminate();
				m_timelineData = null;
			}

			// The data gets a back reference, and the actor controller learns how many actors this
			// data shows before the base applies it.
			timelineData.player = this;
			actorController.DisplayCount = timelineData.GetActorCount();
			base.SetTimelineData(timelineData);
		}

		/// <summary>時間変更時の処理</summary>
		/// <param name="currentTime">現在の時間</param>
		/// <param name="prevTime">前の時間</param>
		protected override void OnTimeUpdated(float currentTime, float prevTime)
		{
			// Fires only while time moves forward, over the window after prevTime up to and
			// including currentTime; going from 1.0 to 1.5 fires an event at 1.5 but not one at
			// 1.0, and rewinding fires nothing.
			if (timeEventList != null && currentTime > prevTime) {
				for (int i = 0; i < timeEventList.Count; i++) {
					var time = timeEventList[i].time;
					if (prevTime < time && time <= currentTime) {
						timeEventList[i].callback();
					}
				}
			}
		}

		/// <summary>シーンが被っているか取得(特殊用、描画の優先度に使用する)</summary>
		public bool IsBackground
		{
			// True while another player has been registered as the override.
			get { return overridePlayer != null; }
		}

		#region シーンの時間依存のイベント処理

		/// <summary>シーンの時間でイベントの発生タイミング管理</summary>
		private struct TimeEvent
		{ 
			public float time;
			public System.Action callback;
		}

		/// <summary>時間上のイベント</summary>
		private List<TimeEvent> timeEventList = null;

		/// <summary>呼び出すイベントをセットする</summary>
		/// <param name="time">時間</param>
		/// <param name="callback">呼び出すイベント</param>
		public void SetEvent(float time, System.Action callback)
		{
			// Events are appended unsorted and duplicates are kept; each fires whenever its time
			// falls in the window.
			TimeEvent evnt;
			evnt			= new TimeEvent();
			evnt.time		= time;
			evnt.callback	= callback;

			if (timeEventList == null) {
				timeEventList = new List<TimeEvent>();
			}
			timeEventList.Add(evnt);
		}

		/// <summary>カットシーン開始からの時間にイベントをセットする</summary>
		/// <param name="time">時間</param>
		/// <param name="callback">呼び出すイベント</param>
		public float SetEventByHead(float time, System.Action callback)
		{
			TimeEvent evnt;
			evnt			= new TimeEvent();
			// Timeline data must already be set; the time is converted by it and the converted
			// value is stored and returned.
			evnt.time		= m_timelineData.GetEffectedTimeByHead(time);
			evnt.callback	= callback;

			if (timeEventList == null) {
				timeEventList = new List<TimeEvent>();
			}
			timeEventList.Add(evnt);

			return evnt.time;
		}

		/// <summary>カットシーン終了までの時間にイベントをセットする</summary>
		/// <param name="time">時間</param>
		/// <param name="callback">呼び出すイベント</param>
		public float SetEventByTail(float time, System.Action callback)
		{
			TimeEvent evnt;
			evnt			= new TimeEvent();
			evnt.time		= m_timelineData.GetEffectedTimeByTail(time);
			evnt.callback	= callback;

			if (timeEventList == null) {
				timeEventList = new List<TimeEvent>();
			}
			timeEventList.Add(evnt);

			// Returns the gap from the converted time to the end, e.g. maxTime 10 and converted 8
			// gives 2.
			return m_timelineData.maxTime - evnt.time;
		}

		/// <summary>イベントの削除</summary>
		/// <param name="callback">呼び出すイベント</param>
		public void RemoveEvent(System.Action callback)
		{
			if (timeEventList == null) {
				return;
			}

			// Removes every entry whose delegate equals callback.
			timeEventList.RemoveAll(i => i.callback == callback);
		}
		#endregion

		/// <summary>イベント再生</summary>
		public override void Play()
		{
			// カメラを更新する
			if (cutsceneCamera) {
				// Camera and audio start before the base begins advancing the timeline.
				cutsceneCamera.enabled = true;
			}

			// 音を再生するなら再生する
			if (audioSource) {
				audioSource.Play();
			}

			// 基底クラスの処理
			base.Play();
		}

		/// <summary>イベント終了時の処理</summary>
		protected override void OnPlayEnded()
		{
			// 基底クラスの処理
			base.OnPlayEnded();

			// UI関係なしで進行するタイプは再生終了で破棄する
			if (destroyOnEnd) {
				// Runs after the base end handling, so onEnded subscribers are reached before the
				// object goes.
				Destroy(gameObject);
			}
		}

		/// <summary>イベント停止</summary>
		public override void Stop()
		{
			// カメラを更新
			if (cutsceneCamera) {
				cutsceneCamera.enabled = false;
			}

			// 声を止める
			if (audioSource) {
				audioSource.Stop();
			}

			// アクターを初期化
			if (actorController) {
				// Actor controller is cleared on stop.
				actorController.Clear();
			}

			// 基底クラスの処理
			base.Stop();
		}
		/// <summary>
		/// Limit comes from the serialized timeMax.
		/// </summary>
		public override float LimitTime { get { return timeMax; } }

		public override void Pause()
		{
			base.Pause();

			if (overridePlayer) {
				// An override player pauses and resumes along with this one.
				overridePlayer.Pause();
			}

			if (audioSource) {
				audioSource.Pause();
			}
		}

		public override void Resume()
		{
			base.Resume();

			if (overridePlayer) {
				overridePlayer.Resume();
			}

			if (audioSource) {
				audioSource.Play();
			}
		}

		// キャラ情報
		/// <summary>取得 カットシーンで使うカメラ</summary>
		/// <returns>カメラ</returns>
		public CutsceneCamera GetCamera ()
		{
			return cutsceneCamera;
		}

		/// <summary>Fader(フェーダー)を取得</summary>
		public VFX.Fader GetFader()
		{
			return fader;
		}

		/// <summary>適用するアクターを設定する、Initより後に呼び出すこと</summary>
		/// <param name="team0">チーム0のアクター</param>
		/// <param name="team1">チーム1のアクター</param>
		public void SetActors(ActorSystem.Actor[] team0, ActorSystem.Actor[] team1 = null)
		{
			// Initializes the controller with the locator, fills team 0 and team 1, then moves the
			// camera root to the actors' center point.
			actorController.Init(CutsceneActorLocator.Instance);
			actorController.SetActor(0, team0);
			actorController.SetActor(1, team1);

			cutsceneCamera.SetRootPoint(actorController.GetCenterPoint());
		}

		/// <summary>チーム番号</summary>
		public int TeamIndex
		{
			get { return actorController.TeamIndex; }
			set
			{
				// Setting the current team again does nothing, skipping the terminate and
				// initialize pass.
				if (actorController.TeamIndex == value) {
					return;
				}

				// アクターを参照しているデータを終了する
				var objects = m_timelineData.GetObjectsInChildren<ActorGroup>();
				foreach (var actorGroup in objects) {
					actorGroup.Terminate();
				}

				// チームを切り替える
				actorController.TeamIndex = value;

				// カメラの位置を切り替える
				cutsceneCamera.SetRootPoint(actorController.GetCenterPoint());

				// アクターを参照しているデータを初期化する
				foreach (var actorGroup in objects) {
					actorGroup.Initialize();
				}
			}
		}

		/// <summary>現在セットされているActor情報一覧</summary>
		public ActorSystem.Actor[] GetActors()
		{
			return actorController.GetActors();
		}

		/// <summary>指定インデックスのActor情報</summary>
		public ActorSystem.Actor GetActor(int index)
		{
			return actorController[index];
		}

		/// <summary>ポイント情報から対象ポイントへの参照を取得する</summary>
		/// <param name="pointInfo">ポイント情報</param>
		/// <returns>対象ポイントの参照</returns>
		public Transform GetPoint(PointInfo pointInfo)
		{
			// pointInfo is a by-value copy, so changes through ref do not reach the caller.
			return CutsceneUtility.GetPoint(this, ref pointInfo);
		}

		public Vector3 GetPosition(PositionInfo positionInfo)
		{
			return CutsceneUtility.GetPosition(this, ref positionInfo);
		}

		public Vector3 GetPosition(PositionInfo positionInfo, Transform from)
		{
			return CutsceneUtility.GetPosition(this, ref positionInfo, from);
		}

		/// <summary>ポイント情報から統合ポイントへの参照を取得する</summary>
		/// <param name="actorPointData">ポイント情報</param>
		/// <returns>対象ポイントの参照</returns>
		public Transform GetPoint(ActorPointData actorPointData)
		{
			return CutsceneUtility.GetPoint(this, ref actorPointData);
		}

		public CutsceneActorController ActorController { get { return actorController; } }

		#region 優先プレイヤー関連
		/// <summary>優先プレイヤーをセットする</summary>
		/// <param name="overridePlayer">優先プレイヤー</param>
		public void SetOverridePlayer(CutscenePlayer overridePlayer)
		{
			// 既に設定されていたら解除する
			if (this.overridePlayer) {
				this.overridePlayer.onEnded -= OnCutscenePoped;
			}

			// 新しいカットシーンを記憶する
			this.overridePlayer = overridePlayer;
			// The argument must be non-null, since it is subscribed to straight away.
			this.overridePlayer.onEnded += OnCutscenePoped;
		}

		/// <summary>
		/// Runs when the override player ends, putting this player's actors back in place.
		/// </summary>
		private void OnCutscenePoped()
		{
			//----------------------------------------------
			// 上記のシーンが抜けた時の処理
			//----------------------------------------------
			actorController.UpdateActorLocation();
		}
		#endregion
		public void ResetActorsIK(int teamID)
		{
			actorController.ResetActorIK(teamID);
		}

		/// <summary>
		/// Explicit interface member exposing the component's transform.
		/// </summary>
		Transform ICutscenePlayer.transform
		{
			get { return base.transform; }
		}

		/// <summary>
		/// Exposes the base player's current time through the interface.
		/// </summary>
		float ICutscenePlayer.CurrentTime
		{
			get { return CurrentTime; }
		}
	}
}
