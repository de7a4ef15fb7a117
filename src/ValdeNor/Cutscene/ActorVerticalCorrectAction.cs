/*
 * Ramps the interact controller's vertical correction rate across the item: from `from` to `to`
 * over the Intro, held at `to` in the Loop, and down to 0 over the Outro. Exit forces the rate to
 * 0.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.InteractModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 
	/// インタラクト(垂直補正)アクション.
	/// インタラクト間の身長ばらつきを補正する.
	/// 
	/// </summary>
	public sealed class ActorVerticalCorrectAction : ActorActionBase<ActorInteractController, TimelineItemDivisionData>
	{
		/// <summary>補正開始値.</summary>
		[Range(0f, 1f)]
		public float from;

		/// <summary>補正終了値.</summary>
		[Range(0f, 1f)]
		public float to = 1f;

		/// <summary>
		/// Intro終了時に呼ばれる.
		/// Footを初期位置に戻す.
		/// </summary>
		protected override void OnExit(ActorInteractController controller)
		{
			base.OnExit(controller);

			// 0 matches the Outro's end value, whichever division the last frame was in.
			controller.VerticalCorrectionRate = 0f;
		}

		/// <summary>
		/// Intro逆再生終了時に呼ばれる.
		/// OnEnterの処理をする.
		/// </summary>
		protected override void OnReverseExit(ActorInteractController controller)
		{
			// Calls the inherited OnEnter, since this class does not override it;
			// base.OnReverseExit is not called.
			OnEnter(controller);
		}

		/// <summary>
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

			// トラック区間終了で初期位置に戻す
			// !なので、区間指定は慎重に!
			switch (currentDivision)
			{
				case (int)Division.Intro:
					// Example: from 0.2, to 1, and 50% through the Intro give 0.6.
					controller.VerticalCorrectionRate = Mathf.Lerp(from, to, GetRateInDivision(RunningTime));
					break;
				case (int)Division.Roop:
					controller.VerticalCorrectionRate = to;
					break;
				case (int)Division.Outro:
					// The Outro starts from `to`, not from `from`, and always ends at 0.
					controller.VerticalCorrectionRate = Mathf.Lerp(to, 0f, GetRateInDivision(RunningTime));
					break;
			}
		}
	}
}
