/*
 * Defines timeline actions that run hooks as the parent timeline's playhead moves relative to each
 * action's window from time to time plus duration. On each time update, the action classifies the
 * current time as before (-1), inside (0) or after (1) that window and compares it with the
 * previous state. The change picks one of the virtual enter, exit, update or reverse hooks for
 * subclasses to override. The state starts at -1 and is reset to -1 on termination.
 * TimelineItemDivisionData is a separate type that sorts by time.
 */
using UnityEngine;

namespace CynoTra
{
	[System.Serializable]
	public class TimelineItemDivisionData : System.IComparable<TimelineItemDivisionData>
	{
		public float time;
		public int CompareTo(TimelineItemDivisionData obj)
		{
			// Orders ascending by time, so sorting puts the earliest division first.
			return time.CompareTo(obj.time);
		}
	}

	/// <summary>
	/// タイムライン上に配置して使うことを前提としたクラス。
	/// <para>配置されたタイムラインが再生されるとcurrentTimeなどの進行状況に合わせて<br/>
	/// Timeline.Event型のイベント時に対応する関数が実行される。</para>
	/// </summary>
	public class TimelineAction : TimelineKey, System.IComparable<TimelineAction>
	{
		protected enum Event
		{
			None,
			/// <summary>Contains()の false → true 遷移時</summary>
			OnEnter,
			/// <summary>Contains()の true → false 遷移時</summary>
			OnExit,
			/// <summary>time + duration <= currentTimeの状態からcurrentTimeが減少して、Contains()==trueとなった時</summary>
			OnReverseEnter,
			/// <summary>Contains()==trueの状態からcurrentTimeが減少して、time > currentTimeとなった時</summary>
			OnReverseExit,
			/// <summary>Contains()がtrueの時毎フレーム</summary>
			OnUpdate,
			/// <summary>time + duration <= currentTimeの時にジャンプ</summary>
			OnSkipped,
			/// <summary>time + duration >= currentTimeの時に逆ジャンプ</summary>
			OnReverseSkipped,
		}

		[SerializeField]
		protected float m_duration;
		/// <summary>
		/// Holds the last result of GetTimeState; starting at -1 makes a first update inside the
		/// window count as OnEnter.
		/// </summary>
		int m_timeState = -1;

		protected override void OnTerminate()
		{
			base.OnTerminate();
			m_timeState = -1;
		}

		/// <summary>キーを昇順で並び替えるための比較処理 @see TimelineController.OnValidate()</summary>
		public int CompareTo(TimelineAction key)
		{
			// Returning -1 for a null key places non-null keys ahead of null ones.
			return key == null ? -1 : m_time.CompareTo(key.m_time);
		}

		/// <summary>有効期間かどうか</summary>
		public bool Contains(float elapsedTime)
		{
			// The end is exclusive: with time 2 and duration 3, elapsed 5 is outside, and a zero
			// duration never contains any time.
			return elapsedTime >= time && elapsedTime < time + duration;
		}

		/// <summary>有効期間 @see TimelineKey.duration</summary>
		public override float duration
		{
			get
			{
				return m_duration;
			}
			set
			{
				m_duration = value;
			}
		}

		protected sealed override void OnTimeUpdated(float currentTime)
		{
			int prev = m_timeState;
			m_timeState = GetTimeState(currentTime);

			switch (GetEvent(m_timeState, prev))
			{
				case Event.OnEnter:
					OnEnter();
					// Falls through so the entering frame also runs OnUpdate.
					goto case Event.OnUpdate;
				case Event.OnReverseEnter:
					OnReverseEnter();
					goto case Event.OnUpdate;
				case Event.OnExit:
					OnExit();
					break;
				case Event.OnReverseExit:
					OnReverseExit();
					break;
				case Event.OnUpdate:
					OnUpdate();
					break;
				case Event.OnSkipped:
					// The playhead jumped from before the window to after it within one update, so
					// the paired hooks run only when a subclass allows it.
					if (IsExecuteEventOnSkipped())
					{
						OnEnter();
						OnExit();
					}
					break;
				case Event.OnReverseSkipped:
					if (IsExecuteEventOnSkipped())
					{
						OnReverseEnter();
						OnReverseExit();
					}
					break;
			}
		}

		int GetTimeState(float currentTime)
		{
			// With time 2 and duration 3, currentTime 1 gives -1, 4 gives 0, and 5 gives 1.
			return Contains(currentTime) ? 0 : currentTime < time ? -1 : 1;
		}

		static Event GetEvent(int current, int prev)
		{
			// 再生時間内の状態が変わらない時
			if (current == prev)
			{
				return current == 0 ? Event.OnUpdate : Event.None;
			}

			// 再生時間内になった時
			if (current == 0)
			{
				return prev < 0 ? Event.OnEnter : Event.OnReverseEnter;
			}

			// 再生時間内から出た時
			if (prev == 0)
			{
				return current > 0 ? Event.OnExit : Event.OnReverseExit;
			}

			// アクションをスキップして範囲外に出た時
			return prev < 0 ? Event.OnSkipped : Event.OnReverseSkipped;
		}

		protected virtual void OnEnter() { }
		protected virtual void OnExit() { }
		protected virtual void OnReverseEnter() { }
		protected virtual void OnReverseExit() { }
		protected virtual void OnUpdate() { }

		/// <summary>実行開始からの経過秒数です</summary>
		protected float RunningTime { get { return m_parent.currentTime - time; } }

		/// <summary>有効期間内かどうか</summary>
		public bool IsPlaying { get { return m_timeState == 0; } }
		public virtual void OnPause() { }
		public virtual void OnResume() { }

		public override void Pause()
		{
			base.Pause();
			OnPause();
		}

		public override void Resume()
		{
			base.Resume();
			OnResume();
		}

		/// <summary>スキップ時にeventを実行するかどうか</summary>
		protected virtual bool IsExecuteEventOnSkipped()
		{
			return false;
		}

	}
}
