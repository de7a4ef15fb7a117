/*
 * Points IK models of an actor at bones of other cutscene actors and fades their weight over the
 * item. On enter and reverse enter, each Data entry's model, looked up by ikID, gets the bone
 * transform named by actorBoneName on the actor at actorIndex, together with the entry's weight
 * array. Each frame GetWeight turns the current division into a progress value, which OnUpdated
 * writes to the models. Exit, reverse exit and OnDestroy clear every model's target.
 */
using UnityEngine;

using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.IKModule;
using CynoTra;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 
	/// IKのターゲット更新アクション.
	/// 
	/// </summary>
	public sealed class ActorIKTargetAction : ActorActionBase<ActorIKController, TimelineItemDivisionData>
	{
		/// <summary>
		/// ターゲット情報リスト.
		/// </summary>
		public Data[] data = new Data[1];

		/// <summary>
		/// Set only by OnEnter, so OnDestroy clears targets only after a forward enter has
		/// happened.
		/// </summary>
		private ActorIKController iKController;

		/// <summary>Intro開始時に呼ばれる.</summary>
		protected override void OnEnter(ActorIKController controller)
		{
			iKController = controller;

			base.OnEnter(controller);

			// ウェイト設定.
			SetWeight(controller);
		}

		/// <summary>
		/// Intro逆再生開始時に呼ばれる.
		/// </summary>
		protected override void OnReverseEnter(ActorIKController controller)
		{
			base.OnReverseEnter(controller);

			// ウェイト設定.
			SetWeight(controller);
		}

		/// <summary>Intro終了時に呼ばれる.</summary>
		protected override void OnExit(ActorIKController controller)
		{
			base.OnExit(controller);

			// ウェイト解除.
			ClearWeight(controller);
		}

		/// <summary>
		/// Intro逆再生終了時に呼ばれる.
		/// </summary>
		protected override void OnReverseExit(ActorIKController controller)
		{
			base.OnReverseExit(controller);

			// ウェイト解除.
			ClearWeight(controller);
		}

		/// <summary>
		/// 毎フレーム呼ばれる.
		/// </summary>
		protected override void OnUpdated(ActorIKController controller)
		{
			base.OnUpdated(controller);

			// Example: 30% through the Outro gives 0.7, and 30% through the Intro gives 0.3.
			var progress = GetWeight();

			switch (currentDivision)
			{
				// In the Intro and Loop only the model's overall Weight follows progress; the
				// per-element weights are not written here.
				case (int)Division.Intro:
				case (int)Division.Roop:
					// 定数ウェイト中はウェイトだけ更新する.
					for (var i = 0; i < data.Length; i++)
					{
						var model = controller[data[i].ikID];
						if (model != null)
						{
							model.Weight = progress;
						}
					}
					break;
				// In the Outro the overall Weight keeps its last written value, and each element
				// weight becomes its configured value times progress; for example, weights [1,
				// 0.5] at progress 0.4 become 0.4 and 0.2.
				case (int)Division.Outro:
					// ウェイトリストをかけ合わせて更新する.
					for (var i = 0; i < data.Length; i++)
					{
						var model = controller[data[i].ikID];
						if (model != null)
						{
							// Indexes the model by j up to the entry's weight count, so each model
							// needs at least that many elements.
							for (var j = 0; j < data[i].weights.Length; j++)
							{
								model[j].weight = data[i].weights[j] * progress;
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// IK開始ウェイトを設定する.
		/// </summary>
		private void SetWeight(ActorIKController controller)
		{
			// Intro開始時にWeightを有効化する.
			for (var i = 0; i < data.Length; i++)
			{
				var model = controller[data[i].ikID];
				if (model != null)
				{
					// ターゲット設定.
					model.SetTarget(GetTarget(ref data[i]), data[i].weights);
				}
			}
		}

		/// <summary>
		/// 各データからターゲットを取得する.
		/// </summary>
		private Transform GetTarget(ref Data data)
		{
			var player = CutsceneUtility.GetPlayer(timelineData);
			if (player == null)
			{
				return null;
			}
			var actor = player.GetActor(data.actorIndex);
			// An empty bone name or a missing actor yields null instead of a skeleton lookup.
			return !actor || string.IsNullOrEmpty(data.actorBoneName) ? null : actor.Skeleton[data.actorBoneName];
		}

		/// <summary>
		/// IK終了ウェイトを設定する.
		/// </summary>
		private void ClearWeight(ActorIKController controller)
		{
			// ターゲット消去.
			for (var i = 0; i < data.Length; i++)
			{
				var model = controller[data[i].ikID];
				if (model != null)
				{
					// A null target and null weights clear what SetWeight gave the model.
					model.SetTarget(null, null);
				}
			}
		}

		/// <summary>
		/// ウェイトを取得する.
		/// </summary>
		private float GetWeight()
		{
			switch (currentDivision)
			{
				case (int)Division.Intro:
					return GetRateInDivision(RunningTime);
				case (int)Division.Roop:
					return 1f;
				case (int)Division.Outro:
					return 1f - GetRateInDivision(RunningTime);
			}
			// Any division other than Intro, Loop or Outro gives 0.
			return 0f;
		}

		/// <summary>
		/// ターゲットを更新するデータ.
		/// </summary>
		[System.Serializable]
		public struct Data
		{
			/// <summary>IKターゲットのID.</summary>
			public ActorIKID ikID;

			/// <summary>更新するウェイト.</summary>
			public float[] weights;

			/// <summary>設定対象のアクターインデックス.</summary>
			public int actorIndex;

			/// <summary>設定対象となるボーン名.</summary>
			public string actorBoneName;
		}

		private void OnDestroy()
		{
			if(iKController != null)
			{
				ClearWeight(iKController);
			}
		}
	}
}
