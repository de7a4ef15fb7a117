/*
 * Applies a size-dependent position offset to an actor's interact controller over a timeline item.
 * On enter or reverse enter, Set sorts the controller's SizeRate into one of three slots and keeps
 * the controller. Each frame OnUpdated scales that slot's offset from zero to full over the Intro,
 * holds it in the Loop, scales it back to zero over the Outro, and hands the result to
 * SetCorrectPosition. Exit, reverse exit and OnReset call InitCorrect on the kept controller.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.InteractModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 
	/// アクターに補正位置を指示するアクション.
	/// 
	/// </summary>
	public sealed class ActorCorrectAction : ActorActionBase<ActorInteractController, TimelineItemDivisionData>
	{
		/// <summary>大きさの区分.</summary>
		public int size;

		/// <summary>
		/// 大きさのスケール閾値.
		/// </summary>
		public float mSizeMinThreshold = 1f;

		/// <summary>
		/// 大きさのスケール閾値.
		/// </summary>
		public float mSizeMaxThreshold = 1.04f;

		/// <summary>
		/// 補正位置(大、中、小).
		/// </summary>
		public Vector3[] correctPositions = new Vector3[]
		{
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 0f),
		};

		/// <summary>
		/// Kept from Set so Clear and OnReset reset the same controller; Clear sets it back to
		/// null, which makes a later OnReset do nothing.
		/// </summary>
		private ActorInteractController controller;

		/// <summary>
		/// Intro開始時に呼ばれる.
		/// </summary>
		protected override void OnEnter(ActorInteractController controller)
		{
			base.OnEnter(controller);

			Set(controller);
		}

		/// <summary>
		/// Intro逆再生開始時に呼ばれる.
		/// </summary>
		protected override void OnReverseEnter(ActorInteractController controller)
		{
			base.OnReverseEnter(controller);

			Set(controller);
		}

		/// <summary>
		/// Intro終了時に呼ばれる.
		/// </summary>
		protected override void OnExit(ActorInteractController controller)
		{
			base.OnExit(controller);

			Clear(controller);
		}

		/// <summary>
		/// Intro逆再生終了時に呼ばれる.
		/// </summary>
		protected override void OnReverseExit(ActorInteractController controller)
		{
			base.OnReverseExit(controller);

			Clear(controller);
		}

		/// <summary>
		/// 
		/// 毎フレーム呼ばれる.
		/// 
		/// 0 : Intro
		/// 1 : Roop
		/// 2 : Outro
		/// 
		/// </summary>
		protected override void OnUpdated(ActorInteractController controller)
		{
			base.OnUpdated(controller);

			// Stays zero for any division other than 0, 1 or 2, so such frames send no offset.
			var convertPos = new Vector3(0f, 0f, 0f);

			switch (currentDivision)
			{
				case 0:
					// Example: a slot offset of (0, 0.1, 0) at 25% through the Intro gives (0,
					// 0.025, 0); Lerp(0, 1, t) is just t clamped to 0..1.
					convertPos = correctPositions[size] * Mathf.Lerp(0f, 1f, GetRateInDivision(RunningTime));
					break;
				case 1:
					convertPos = correctPositions[size];
					break;
				case 2:
					// Mirrors the Intro: at 25% through the Outro the same offset is scaled by
					// 0.75, reaching zero at the end.
					convertPos = correctPositions[size] * Mathf.Lerp(1f, 0f, GetRateInDivision(RunningTime));
					break;
			}

			controller.SetCorrectPosition(convertPos);
		}

		/// <summary>
		/// 設定する.
		/// </summary>
		private void Set(ActorInteractController controller)
		{
			// With the default thresholds, SizeRate below 1 picks slot 0, from 1 up to but not
			// including 1.04 picks slot 1, and 1.04 or more picks slot 2; for example, 1.02 picks
			// slot 1.
			if(mSizeMinThreshold > controller.SizeRate)
			{
				size = 0;
			}
			else if (mSizeMaxThreshold > controller.SizeRate)
			{
				size = 1;
			}
			else
			{
				size = 2;
			}
			this.controller = controller;
			// An empty array is replaced by three zero entries, one for each size slot.
			if(correctPositions == null || correctPositions.Length == 0)
			{
				correctPositions = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero };
			}
		}

		/// <summary>
		/// クリア:
		/// </summary>
		private void Clear(ActorInteractController controller)
		{
			// Uses the controller stored by Set rather than the argument, so it relies on Set
			// having run earlier in the same pass.
			this.controller.InitCorrect();
			this.controller = null;
		}

		public override void OnReset()
		{
			base.OnReset();

			if (controller != null)
			{
				controller.InitCorrect();
			}
		}
	}
}
