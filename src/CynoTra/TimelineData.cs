/*
 * The root of a timeline tree, which also holds the tempo, the playable time range and the cut
 * markers, and spawns copies of sub-timeline prefabs that play alongside it. On initialize it
 * clones each entry of subtimelines, links each copy back to this object and initializes it. Every
 * time update is then forwarded to those copies, and on terminate they are terminated and
 * destroyed. The tempo helpers turn Bpm and Beat into frame counts at a fixed 60 frames per
 * second.
 */
using UnityEngine;

namespace CynoTra {
	/// <summary>
	/// タイムライントップ情報
	/// </summary>
	public class TimelineData : TimelineGroup {
		/// <summary>
		/// タイムラインのフレーム数.
		/// </summary>
		public const float Fps = 60f;

		/// <summary>
		/// テンポ
		/// </summary>
		public int Bpm;

		/// <summary>
		/// 拍子
		/// </summary>
		public int Beat;

		/// <summary>
		/// 最小の処理時間.
		/// </summary>
		public float minTime;

		/// <summary>
		/// 最大の処理時間.
		/// </summary>
		public float maxTime;

		/// <summary>
		/// サブをアセット化するか.
		/// </summary>
		public bool subAsset;

		/// <summary>
		/// サブタイムライン
		/// </summary>
		public TimelineData[] subtimelines;

		/// <summary>
		/// サブプレイ用
		/// </summary>
		[Tooltip("KitCutのUndo対応でインスタンス保持が必要.")]
		public TimelineData[] subInstances;

		/// <summary>
		/// カット情報
		/// </summary>
		public TimelineCutData[] cuts;

		protected override void OnInitialize()
		{
			base.OnInitialize();

			InitSubTimeline();
		}

		protected override void OnTerminate()
		{
			base.OnTerminate();

			ClearSubTimeline();
		}

		public override TimelineData timelineData {
			get {
				// A copy made by InitSubTimeline has its parent set to the root, so it reports the
				// root's data. A root with no parent returns itself.
				return m_parent ? m_parent.timelineData : this;
			}
		}

		/// <summary>
		/// テンポから1拍子のフレーム数を取得
		/// </summary>
		/// <returns></returns>
		public float GetOneBeatTime()
		{
			// For example, Bpm 120 gives 60 / 120 = 0.5. A Bpm of 0 gives infinity, because this
			// is float division.
			return Fps / Bpm;
		}

		/// <summary>
		/// 1ループのフレーム数を取得
		/// </summary>
		/// <returns></returns>
		public float GetBeatTime()
		{
			// With Bpm 120 and Beat 4, this is 0.5 * 4 = 2.
			return GetOneBeatTime() * Beat;
		}

		/// <summary>
		/// 秒数から1ループ時間を取得
		/// </summary>
		/// <param name="second"></param>
		/// <returns></returns>
		public float GetBeatTimeFromSecond(float second)
		{
			// Divides by GetBeatTime, so with the values above, 4 seconds gives 4 / 2 = 2.
			return second / GetBeatTime();
		}

		// 子のタイムラインを登録・生成
		private void ClearSubTimeline()
		{
			if (subInstances != null) {
				for (int i = 0; i < subInstances.Length; i++) {
					var instance = subInstances[i];
					if(instance) {
						instance.Terminate();
						// Terminate runs first, so the copy's tree is torn down before its
						// GameObject is removed immediately.
						GameObject.DestroyImmediate(instance.gameObject);
					}
				}

				subInstances = null;
			}
		}

		private void InitSubTimeline() {
			ClearSubTimeline();

			// The array keeps the same indices as subtimelines. A null prefab entry leaves a null
			// slot, which OnTimeUpdated skips.
			subInstances = new TimelineData[subtimelines.Length];
			for (int i = 0; i < subtimelines.Length; i++) {
				if (subtimelines[i] == null) {
					continue;
				}

				var instance = GameObject.Instantiate(subtimelines[i].gameObject);
				instance.name = subtimelines[i].name;
				// The copy is placed beside this object, under the same transform parent, not
				// underneath it.
				instance.transform.SetParent(transform.parent);

				var sub = instance.GetComponent<TimelineData>();
				// Setting m_parent before Initialize makes the copy's timelineData resolve to this
				// timeline's root.
				sub.m_parent = this;
				sub.Initialize();

				subInstances[i] = sub;
			}
		}
		
		protected override void OnTimeUpdated(float runningTime)
		{
			base.OnTimeUpdated(runningTime);

			// This loop runs before the base UpdateTime walks items, so the copies see each time
			// before the regular children do.
			foreach (var target in subInstances)
			{
				if (target) {
					target.UpdateTime(runningTime);
				}
			}
		}
	}
}
