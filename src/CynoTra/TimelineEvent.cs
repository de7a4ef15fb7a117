using System;

namespace CynoTra {
	/// <summary>
	/// A key that fires Trigger when time crosses m_time forwards and Reverse when it crosses
	/// backwards.
	/// </summary>
	public class TimelineEvent : TimelineKey, IComparable<TimelineEvent> {
		/// <summary>
		/// 現在のイベント状態.
		/// </summary>
		protected enum Event
		{
			None,
			OnTrigger,
			OnReverse,
		}

		/// <summary>
		/// 時間ステータス.
		/// </summary>
		private int m_timeState = -1;

		public int CompareTo(TimelineEvent key)
		{
			return key == null ? -1 : m_time.CompareTo(key.m_time);
		}

		protected override void OnTerminate()
		{
			base.OnTerminate();

			// Resets to "before", so the next pass at or after the key time fires Trigger again.
			m_timeState = -1;
		}

		protected sealed override void OnTimeUpdated(float currentTime)
		{
			switch (GetEvent(currentTime))
			{
				case Event.OnTrigger:
					Trigger();
					break;
				case Event.OnReverse:
					Reverse();
					break;
			}
		}

		/// <summary>
		/// 時間更新イベント.
		/// </summary>
		/// <returns>The event.</returns>
		private Event GetEvent(float currentTime)
		{
			int oldState = m_timeState;
			// Starts at -1. The first update at or after the key fires Trigger, and a first update
			// before it fires nothing.
			m_timeState = GetTimeStatus(currentTime);

			if (m_timeState == oldState) {
				return Event.None;
			}
			// 推移.
			return m_timeState >= 0 ? Event.OnTrigger : Event.OnReverse;
		}

		/// <summary>
		/// 時間ステータスを取得.
		/// </summary>
		/// <returns>The time status.</returns>
		/// <param name="time">Trigger time.</param>
		private int GetTimeStatus(float time)
		{
			// A time exactly equal to the key counts as passed.
			return time < this.time ? -1 : 1;
		}

		/// <summary>
		/// トリガー時.
		/// </summary>
		protected virtual void Trigger()
		{
		}

		/// <summary>
		/// リバース時.
		/// </summary>
		protected virtual void Reverse()
		{
		}
	}
}
