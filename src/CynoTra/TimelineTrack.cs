/*
 * A timeline tree node that holds keys, passes each time update straight to them, and remembers
 * the last time it was given. It overrides UpdateTime, so no OnTimeUpdated hook runs for a track.
 * It orders key updates by direction: first to last when time moves forward or stays the same,
 * last to first when time moves back. Its Entity, null by default, is what typed keys read. The
 * helpers find keys by type or step to the neighbouring active key.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CynoTra {
	public class TimelineTrack : TimelineObject, IComparable<TimelineTrack>, IComparable<TimelineGroup> {
		[SerializeField] TimelineObject m_parent = null;

		public TimelineKey[] keys;

		/// <summary>
		/// 現在実行時間.
		/// </summary>
		private float m_currentTime;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			
			// The remembered time restarts at 0 on initialize and on terminate, so the first
			// update after either counts as forward unless that time is negative.
			m_currentTime = 0;
		}

		protected override void OnTerminate()
		{
			base.OnTerminate();

			m_currentTime = 0;
		}

		public virtual object Entity {
			get {
				return null;
			}
		}

		public int CompareTo(TimelineGroup obj)
		{
			return Order.CompareTo(obj.Order);
		}

		public int CompareTo(TimelineTrack obj)
		{
			return Order.CompareTo(obj.Order);
		}

		public sealed override TimelineObject parent {
			get {
				return m_parent;
			}
		}

		public sealed override int childCount {
			get {
				return keys.Length;
			}
		}

		public sealed override TimelineObject GetChild(int index)
		{
			return keys[index];
		}

		public override TimelineData timelineData {
			get {
				return m_parent ? m_parent.timelineData:null;
			}
		}

		public TimelineGroup group {
			get {
				// Null when the parent is not a TimelineGroup. A TimelineData parent also
				// qualifies, since it derives from TimelineGroup.
				return m_parent as TimelineGroup;
			}
		}


		/// <summary>
		/// 親設定
		/// </summary>
		/// <param name="obj"></param>
		public void SetParent(TimelineObject obj)
		{
			m_parent = obj;
		}

		/// <summary>
		/// イベントを取得.
		/// </summary>
		/// <returns>The timeline event.</returns>
		public IEnumerable<TimelineEvent> GetTimelineEvent() {
			for (int i = 0; i < keys.Length; i++) {
				var behaviour = keys[i] as TimelineEvent;
				// Unity's bool conversion drops keys of another type and keys that have been
				// destroyed.
				if (behaviour) {
					yield return behaviour;
				}
			}
		}
		
		/// <summary>
		/// Eventを取得.
		/// </summary>
		/// <returns>The timeline event.</returns>
		public IEnumerable<T> GetTimelineEvent<T>() where T : TimelineEvent {
			for (int i = 0; i < keys.Length; i++) {
				var behaviour = keys[i] as T;
				if (behaviour) {
					yield return behaviour;
				}
			}
		}

		public IEnumerable<TimelineAction> GetTimelineAction() {
			for (int i = 0; i < keys.Length; i++) {
				var behaviour = keys[i] as TimelineAction;
				if (behaviour) {
					yield return behaviour;
				}
			}
		}

		public IEnumerable<T> GetTimelineAction<T>() where T : TimelineAction {
			for (int i = 0; i < keys.Length; i++) {
				var behaviour = keys[i] as T;
				if (behaviour) {
					yield return behaviour;
				}
			}
		}

		public TimelineKey NextKey(TimelineKey key, bool includeInactive = false) {
			int index = Array.IndexOf(keys, key);
			if (index >= 0) {
				for (int i = index + 1; i < keys.Length; i++) {
					// With keys [A, B inactive, C], NextKey(A) gives C, or B when includeInactive
					// is set. A key that is not in the array gives null.
					if (includeInactive || keys[i].activeSelf) {
						return keys[i];
					}
				}
			}
			return null;
		}

		public TimelineKey PrevKey(TimelineKey key, bool includeInactive = false) {
			int index = Array.IndexOf(keys, key);
			if (index >= 0) {
				for (int i = index - 1; i >= 0; i--) {
					if (includeInactive || keys[i].activeSelf) {
						return keys[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 時間更新.
		/// </summary>
		/// <param name="runningTime">Running time.</param>
		public override void UpdateTime(float runningTime)
		{
			// Unlike the base UpdateTime, there is no m_active check here. A parent's update loop
			// calls only active children.
			if (!IsInitialized) {
				Initialize();
				if (!IsInitialized) {
					return;
				}
			}

			float lastTime = m_currentTime;
			m_currentTime = runningTime;

			// For example, a last time of 5 and a new time of 3 walks the keys from the end, so
			// later keys see the rewind before earlier ones.
			if (runningTime >= lastTime) {
				for (int i = 0; i < keys.Length; i++) {
					TimelineKey key = keys[i];
					if (key.activeSelf) {
						// Each key's own UpdateTime still checks its m_active flag and its
						// initialization.
						key.UpdateTime(runningTime);
					}
				}
			} else {
				for (int i = keys.Length - 1; i >= 0; i--) {
					TimelineKey key = keys[i];
					if (key.activeSelf) {
						key.UpdateTime(runningTime);
					}
				}
			}
		}

		/// <summary>
		/// 現在時刻.
		/// </summary>
		/// <value>The current time.</value>
		public float currentTime {
			get {
				return m_currentTime;
			}
		}
		
	}
}
