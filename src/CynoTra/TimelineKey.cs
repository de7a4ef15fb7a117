/*
 * The leaf of the timeline tree: a keyed point in time on a track. It has no children, and its
 * parent must be a TimelineTrack. Keys sort by m_time, and their timeline data comes through the
 * track.
 */
using System;
using UnityEngine;
using System.Diagnostics;

namespace CynoTra
{
	public abstract class TimelineKey : TimelineObject, IComparable<TimelineKey> {
		[SerializeField] protected TimelineTrack m_parent = null;
		[SerializeField] protected float m_time = 0;

		protected TimelineKey () {
			
		}

		public int CompareTo(TimelineKey key)
		{
			return key == null ? -1 : m_time.CompareTo(key.m_time);
		}

		public sealed override TimelineObject parent {
			get {
				return m_parent;
			}
		}

		public sealed override int childCount {
			get {
				return 0;
			}
		}

		public sealed override TimelineObject GetChild(int index)
		{
			// childCount is always 0, so the tree walks in TimelineObject never reach this.
			UnityEngine.Debug.LogError("TimelineKey has no child.");
			return null;
		}

		public sealed override TimelineData timelineData {
			get {
				return m_parent ? m_parent.timelineData:null;
			}
		}

		/// <summary>
		/// トラックを設定.
		/// </summary>
		/// <param name="obj">Object.</param>
		public void SetParent(TimelineTrack obj)
		{
			m_parent = obj;
		}

		/// <summary>
		/// 処理開始の実行時間.
		/// </summary>
		public float time {
			get {
				return m_time;
			}

			set {
				m_time = value;
			}
		}

		/// <summary>
		/// 処理終了までの時間.
		/// </summary>
		public virtual float duration {
			// Base keys are instantaneous. duration reads 0 and its setter discards the value, so
			// setting endTime changes nothing unless a subclass overrides duration.
			get {
				return 0;
			}
			set {
			}
		}

		/// <summary>
		/// 完全処理終了時間.
		/// </summary>
		public float endTime {
			get {
				return m_time + duration;
			}
			set {
				// For example, m_time 2 with endTime set to 5 stores a duration of 3.
				duration = value - m_time;
			}
		}

		public virtual void OnReset()
		{
		}
	}
}
