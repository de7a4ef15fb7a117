/*
 * A Unity component that plays a TimelineData tree. Each LateUpdate it advances a clamped current
 * time and pushes it into the tree. The time comes from Time.deltaTime, or from an optional
 * synchronizer that returns an absolute time. While playing, every time change updates the tree,
 * calls the OnTimeUpdated hook, fires cut enter and exit callbacks when the cut index changes, and
 * raises onEnded once the end is reached. Play, Pause, Resume and Stop set the playing and paused
 * flags and switch the component's enabled state to match, so LateUpdate runs only when there is
 * something to play.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CynoTra
{
	public class TimelinePlayer<T> : MonoBehaviour where T : TimelineData {
		/// <summary>
		/// A registered cut callback. flag holds the exit bit, the enter bit, or both. index is the
		/// resolved cut position, which is -1 when the name is empty or not found.
		/// </summary>
		private class CutEvent {
			public const int EnterFlag = 1 << 0;
			public const int ExitFlag = 1 << 1;

			public readonly string name;
			public readonly int flag;
			public readonly Action callback;

			public int index;

			public CutEvent(string name, int flag, Action callback) {
				this.name = name;
				this.flag = flag;
				this.callback = callback;
			}
		}

		[SerializeField]
		protected T m_timelineData = null;

		/// <summary>
		/// 更新終了時
		/// </summary>
		public event Action onEnded;

		/// <summary>
		/// 現在時刻.
		/// </summary>
		private float m_currentTime;

		/// <summary>
		/// 再生最大時間.
		/// </summary>
		private float m_maxTime;

		/// <summary>
		/// 再生最小時間.
		/// </summary>
		private float m_minTime;

		/// <summary>
		/// カットインデックス
		/// </summary>
		private int m_cutIndex;

		/// <summary>
		/// 再生中か.
		/// </summary>
		private bool m_isPlaying;

		/// <summary>
		/// 一時停止中か.
		/// </summary>
		private bool m_isPaused;

		/// <summary>
		/// 同期オブジェクト
		/// </summary>
		private Func<float> m_synchronizer;

		/// <summary>
		/// カットイベントリスト.
		/// </summary>
		private List<CutEvent> m_cutEventList;
		
		protected virtual void OnEnable()
		{
			// Enabling the component from outside has no effect unless data is set, playback has
			// started and it is not paused; otherwise the component switches itself back off.
			if (!IsEnabled) {
				enabled = false;
				return;
			}
		}

		protected virtual bool IsEnabled {
			get {
				return m_timelineData && m_isPlaying && !m_isPaused;
			}
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy() {
			// The player treats the assigned data as its own: when the player goes away, it
			// terminates the data and destroys its GameObject.
			if (m_timelineData) {
				m_timelineData.Terminate();
				Destroy(m_timelineData.gameObject);
				m_timelineData = null;
			}
			// onEnded is raised here if it has not fired yet, so listeners are told even when
			// destruction cuts playback short.
			if (onEnded != null) {
				onEnded();
				onEnded = null;
			}
		}

		protected virtual void LateUpdate()
		{
			// With a synchronizer, the delta is its absolute time minus the current time. For
			// example, 3.5 - 3.2 = 0.3, so SetTime lands exactly on the synchronizer's time.
			float deltaTime = m_synchronizer == null ? Time.deltaTime : m_synchronizer() - m_currentTime ;

			// Zero deltas are skipped, so a stalled clock or synchronizer does not re-run the tree
			// update every frame.
			if (!Mathf.Approximately(deltaTime, 0)) {
				SetTime(m_currentTime + deltaTime);
			}
		}

		/// <summary>
		/// UNDO等で時間を強制的に変更.
		/// </summary>
		/// <param name="time">Time.</param>
		public void ForceSetTime(float time)
		{
			SetTime(time);
		}

		/// <summary>
		/// 現在時刻を再設定.
		/// </summary>
		public void ForceSetCurrentTime()
		{
			SetTime(m_currentTime);
		}

		/// <summary>
		/// タイムラインをセットする.
		/// </summary>
		public virtual void SetTimelineData(T timelineData) {
			m_timelineData = timelineData;

			// 現在時刻をクリア.
			m_currentTime = m_timelineData.minTime;
			// The range is cached here, so later changes to the data's minTime or maxTime do not
			// affect clamping until data is set again.
			m_minTime = m_timelineData.minTime;
			m_maxTime = m_timelineData.maxTime;

			// Cut events registered before any data was set get their indices resolved here, and
			// m_cutIndex is reset to -1.
			InitCut();

			// The tree is initialized even when not playing. The enabled assignment below ignores
			// the paused flag, but OnEnable turns the component back off if playback is paused.
			m_timelineData.Initialize();

			// 激重対応！
			this.enabled = m_timelineData && m_isPlaying;
		}

		/// <summary>
		/// セットアップ中かどうか.
		/// </summary>
		public virtual bool IsSetup {
			get {
				return m_timelineData;
			}
		}

		/// <summary>
		/// 設定しているデータ.
		/// </summary>
		public T Data {
			get {
				return m_timelineData;
			}
		}

		/// <summary>
		/// カット情報の初期化.
		/// </summary>
		private void InitCut()
		{
			m_cutIndex = -1;

			if (m_cutEventList != null) {
				for (int i = 0; i < m_cutEventList.Count; i++) {
					var evt = m_cutEventList[i];
					evt.index = GetCutIndex(evt.name);
				}
			}
		}

		private int GetCutIndex(string cutname)
		{
			// An empty name and a name missing from cuts both give -1, so such an event fires on
			// every cut change.
			return String.IsNullOrEmpty(cutname) ? -1 : Array.FindIndex(m_timelineData.cuts, cut => cut.name == cutname);
		}
		
		/// <summary>
		/// カット情報の更新.
		/// </summary>
		/// <param name="time"></param>
		private void UpdateCut(float time)
		{
			// Picks the first cut whose start is at or after time. For example, with cut times 0,
			// 5 and 10, time 3 gives 1 and time 11 gives -1.
			int current = Array.FindIndex(m_timelineData.cuts, i => i.time >= time);
			if (m_cutIndex == current) {
				return;
			}

			if (m_cutEventList != null) {
				for (int i = 0; i < m_cutEventList.Count; i++) {
					var evt = m_cutEventList[i];
					if ((evt.flag & CutEvent.ExitFlag) != 0) {
						// All exit callbacks run before any enter callback. In both passes, an
						// event matches when its index is below 0 or equals m_cutIndex, which
						// still holds the previous value until the assignment below.
						if (evt.index < 0 || evt.index == m_cutIndex) {
							evt.callback();
						}
					}
				}
				for (int i = 0; i < m_cutEventList.Count; i++) {
					var evt = m_cutEventList[i];
					if ((evt.flag & CutEvent.EnterFlag) != 0) {
						if (evt.index < 0 || evt.index == m_cutIndex) {
							evt.callback();
						}
					}
				}
			}
			
			m_cutIndex = current;
		}

		/// <summary>
		/// イベント情報を削除.
		/// </summary>
		public void ClearCutEvent()
		{
			if (m_cutEventList != null) {
				m_cutEventList.Clear();
			}
		}

		/// <summary>
		/// イベント情報を削除.
		/// </summary>
		public void RemoveCutEvent(Action callback)
		{
			if (m_cutEventList != null) {
				// Removes every registration of that delegate, whatever flag or cut name it was
				// added with.
				m_cutEventList.RemoveAll(i => i.callback == callback);
			}
		}

		/// <summary>
		/// カットに入った時にイベントを起動.
		/// </summary>
		/// <param name="callback"></param>
		public void AddCutEnterEvent(Action callback)
		{
			CreateCutEvent(null, CutEvent.EnterFlag, callback);
		}

		/// <summary>
		/// 指定カットに入った時にイベントを起動.
		/// </summary>
		/// <param name="callback"></param>
		public void AddCutEnterEvent(string cutname, Action callback)
		{
			CreateCutEvent(cutname, CutEvent.EnterFlag, callback);
		}

		/// <summary>
		/// カットから出た時にイベントを起動.
		/// </summary>
		/// <param name="callback"></param>
		public void AddCutExitEvent(Action callback)
		{
			CreateCutEvent(null, CutEvent.ExitFlag, callback);
		}

		/// <summary>
		/// 指定カットから出た時にイベントを起動.
		/// </summary>
		/// <param name="callback"></param>
		public void AddCutExitEvent(string cutname, Action callback)
		{
			CreateCutEvent(cutname, CutEvent.ExitFlag, callback);
		}

		/// <summary>
		/// カットイベントを作る
		/// </summary>
		private void CreateCutEvent(string cutname, int flag, Action callback)
		{
			var cutEvent = new CutEvent(cutname, flag, callback);
			cutEvent.index = -1;

			if (m_timelineData) {
				// Without data, the index stays -1 until SetTimelineData resolves it through
				// InitCut.
				cutEvent.index = GetCutIndex(cutname);
			}

			if (m_cutEventList == null) {
				m_cutEventList = new List<CutEvent>();
			}
			m_cutEventList.Add(cutEvent);
		}

		/// <summary>
		/// カットイベント数を取得.
		/// </summary>
		/// <returns>The cut event number.</returns>
		public int GetCutEventNum()
		{
			return m_cutEventList == null ? 0 : m_cutEventList.Count; 
		}


		/// <summary>
		/// 時間同期オブジェクトを設定.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void SetSynchronizer(Func<float> synchronizer)
		{
			m_synchronizer = synchronizer;
		}

		/// <summary>
		/// 時間指定.
		/// </summary>
		private void SetTime(float time) {
			// 時刻制限.
			time = Mathf.Clamp(time, m_minTime, m_maxTime);
			// 時間設定.

			var prevTime = m_currentTime;

			// The time has already been clamped to the cached range; for example, with a range of
			// 0 to 10, 12 becomes 10. While stopped, the value is only stored and nothing else
			// runs.
			m_currentTime = time;

			if (m_isPlaying) {
				m_timelineData.UpdateTime(m_currentTime);

				OnTimeUpdated(m_currentTime, prevTime);

				// カット更新
				UpdateCut(m_currentTime);

				// Once the time is clamped at the end, later frames keep reaching this check, but
				// onEnded is cleared after its first call, so it fires only once.
				if (IsEnded) {
					OnPlayEnded();
				}
			}
		}
		
		protected virtual void OnTimeUpdated(float currentTime, float prevTime)
		{
		}

		protected virtual void OnPlayEnded()
		{
			// Handlers are dropped after the call, so a subscriber must register again to hear a
			// later end.
			if (onEnded != null) {
				onEnded();
				onEnded = null;
			}
		}

		/// <summary>
		/// 最小値.
		/// </summary>
		/// <value>The minimum time.</value>
		public float MinTime {
			get {
				return m_minTime;
			}
		}

		/// <summary>
		/// 再生最大時間.
		/// </summary>
		/// <value>The max time.</value>
		public float MaxTime {
			get {
				return m_maxTime;
			}
		}

		/// <summary>
		/// 長さ.
		/// </summary>
		/// <value>The length.</value>
		public float Length {
			get {
				return m_maxTime - m_minTime;
			}
		}

		/// <summary>
		/// 終了制限(Maxは永久にプレイし続ける可能性があるので).
		/// </summary>
		/// <value>The limit time.</value>
		public virtual float LimitTime {
			get {
				return 0;
			}
		}

		/// <summary>
		/// 現在時刻.
		/// </summary>
		public float CurrentTime {
			get {
				return m_currentTime;
			}
			set {
				if (!Mathf.Approximately(m_currentTime, value)) {
					SetTime(value);
				}
			}
		}

		/// <summary>
		/// 正しい.
		/// </summary>
		/// <value>The fixed normalized time.</value>
		public float NormalizedTime {
			get {
				// For example, a range of 2 to 12 with a current time of 7 gives 0.5. With no
				// data, or when min and max are equal, the result is 0.
				return m_timelineData && !Mathf.Approximately(m_minTime, m_maxTime) ? (m_currentTime - m_minTime) / (m_maxTime - m_minTime) : 0;
			}
			set {
				// The inverse of the getter: over a range of 2 to 12, a value of 0.25 gives 4.5.
				var time = value * (m_maxTime - m_minTime) + m_minTime;
				if (!Mathf.Approximately(m_currentTime, time)) {
					SetTime(time);
				}
			}
		}

		/// <summary>
		/// 再生終了しているか.
		/// </summary>
		public bool IsEnded {
			get {
				// A positive LimitTime ends playback early: LimitTime 8 with a max of 10 ends at
				// 8. The default of 0 uses the max.
				var max = LimitTime > 0 ? Mathf.Min(LimitTime, m_maxTime) : m_maxTime;
				return m_currentTime >= max;
			}
		}

		/// <summary>
		/// 再生.
		/// </summary>
		public virtual void Play() {
			m_isPlaying = true;
			m_isPaused = false;

			this.enabled = IsEnabled;
		}
		
		/// <summary>
		/// 停止.
		/// </summary>
		public virtual void Stop() {
			m_isPlaying = m_isPaused = false;

			// 最小時間にしてUpdateを走らせないと、Terminate呼ばれる前にPlay呼ぶとちぐはぐ。
			m_currentTime = m_minTime;

			// The time is reset without pushing an update, and then the tree is terminated, so a
			// later Play starts again from the minimum.
			m_timelineData.Terminate();

			this.enabled = IsEnabled;
		}

		/// <summary>
		/// 再生中かどうか.
		/// </summary>
		public bool IsPlaying {
			get {
				return m_isPlaying;
			}
		}

		/// <summary>
		/// 一時停止.
		/// </summary>
		public virtual void Pause() {
			m_isPaused = true;

			this.enabled = IsEnabled;

			// Only the tree's Pause walk runs. The current time is kept, so Resume continues from
			// the same point.
			m_timelineData.Pause();
		}
		
		/// <summary>
		/// 再開.
		/// </summary>
		public virtual void Resume() {
			m_isPaused = false;

			this.enabled = IsEnabled;

			m_timelineData.Resume();
		}

		/// <summary>
		/// ポーズ中か.
		/// </summary>
		public bool IsPaused {
			get {
				return m_isPaused;
			}
		}
	}
}
