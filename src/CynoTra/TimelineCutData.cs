using UnityEngine;
using System;

namespace CynoTra
{
	[System.Serializable]
	public class TimelineCutData : IComparable<TimelineCutData> {
		/// <summary>
		/// 名前
		/// </summary>
		public string name;

		/// <summary>
		/// 開始時間
		/// </summary>
		public float time;

		/// <summary>
		/// 再生時間
		/// </summary>
		public float duration;

		/// <summary>
		/// CUTの色
		/// </summary>
		public Color color;

		/// <summary>
		/// 終了時間
		/// </summary>
		public float endTime {
			get {
				return time + duration;
			}
		}

		/// <summary>
		/// Orders by start time only. A null argument yields -1, so this instance ranks before it.
		/// </summary>
		public int CompareTo(TimelineCutData obj)
		{
			return obj == null ? -1 : time.CompareTo(obj.time);
		}
	}
}
