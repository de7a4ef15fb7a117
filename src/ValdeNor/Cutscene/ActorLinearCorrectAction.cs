/*
 * Applies a position offset to an actor's interact controller, derived from another actor's size
 * rate. Set reads the SizeRate of the actor at targetActorIndex. For each axis it runs
 * GetCorrectValue along the straight line through correctPositions[0] at minSizeScale and
 * correctPositions[1] at maxSizeScale. OnUpdated ramps that offset in over the Intro, holds it in
 * the Loop, ramps it out over the Outro, and passes it to SetCorrectPosition. Clear and OnReset
 * call InitCorrect on the controller kept by Set.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.InteractModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// 2点の補正値を用いて補正を行うアクション.
    /// </summary>
    public sealed class ActorLinearCorrectAction : ActorActionBase<ActorInteractController, TimelineItemDivisionData>
    {
		/// <summary>補正対象のアクターインデックス.</summary>
		public int targetActorIndex = -1;

		/// <summary>
		/// 補正値1.
		/// </summary>
		public float minSizeScale = 0.9377421f;

		/// <summary>
		/// 補正値2.
		/// </summary>
		public float maxSizeScale = 1.116354f;

		/// <summary>
		/// 補正位置.
		/// </summary>
		public Vector3[] correctPositions = new Vector3[]
		{
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 0f),
		};

		/// <summary>
		/// Stays null when targetActorIndex is negative, so Clear does nothing without a matching
		/// Set.
		/// </summary>
		private ActorInteractController controller;

		/// <summary>
		/// 補正座標.
		/// </summary>
		private Vector3 correctPos;

		/// <summary>
		/// 現在の補正値.
		/// </summary>
		private Vector3 currentCorrectPos;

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

            // Starts from the full offset, which the Loop keeps unchanged and which any other
            // division also receives.
            currentCorrectPos = correctPos;

            switch (currentDivision)
            {
                case 0:
                    // Example: an offset of (0, 0.04, 0) halfway through the Intro becomes (0,
                    // 0.02, 0).
                    currentCorrectPos = correctPos * Mathf.Lerp(0f, 1f, GetRateInDivision(RunningTime));
                    break;
                case 1:
                    break;
                case 2:
                    currentCorrectPos = correctPos * Mathf.Lerp(1f, 0f, GetRateInDivision(RunningTime));
                    break;
            }

            // Runs even when Set returned early; correctPos then keeps its earlier value, which is
            // zero before any Set.
            controller.SetCorrectPosition(currentCorrectPos);
        }

        /// <summary>
        /// 設定する.
        /// </summary>
        private void Set(ActorInteractController controller)
		{
			// A negative index turns the action off: no controller is kept and correctPos is not
			// recomputed.
			if(0 > targetActorIndex)
			{
				return;
			}

			this.controller = controller;

			// 対象のアクターを取得する.
			var player = CutsceneUtility.GetPlayer(timelineData);
			var targetActor = player.GetActor(targetActorIndex);

			// The size rate comes from the target actor, not from the controller this action
			// drives.
			var sizeRate = targetActor.Interaction.SizeRate;

			// 線形で自分の補正位置を決める.
			// 自分のショート座標を、自分の背の高さのアクターの補正値と全ばらつきアクターの補正値に合わせる.
			var xCorrectValue = GetCorrectValue(sizeRate, correctPositions[0].x, correctPositions[1].x);
			var yCorrectValue = GetCorrectValue(sizeRate, correctPositions[0].y, correctPositions[1].y);
			var zCorrectValue = GetCorrectValue(sizeRate, correctPositions[0].z, correctPositions[1].z);
			correctPos = new Vector3(xCorrectValue, yCorrectValue, zCorrectValue);
		}

		/// <summary>
		/// 補正値を線形補間で算出する.
		/// </summary>
		private float GetCorrectValue(float sizeRate, float minValue, float maxValue)
		{
			float x1 = minValue;
			float x2 = maxValue;
			// Slope and intercept of the line through (minSizeScale, minValue) and (maxSizeScale,
			// maxValue). Example with the default scales and values 0 and 0.1: a ≈ 0.5599 and b ≈
			// -0.5250, so a size rate of 1.0 gives about 0.0349. Rates outside the two scales
			// extrapolate with no clamp, and equal scales divide by zero.
			float a = (x1 - x2) / (minSizeScale - maxSizeScale);
			float b = x1 - a * minSizeScale;
			return a * sizeRate + b;
		}

		/// <summary>
		/// クリア:
		/// </summary>
		private void Clear(ActorInteractController controller)
		{
			if (this.controller == null)
			{
				return;
			}

			this.controller.InitCorrect();
			this.controller = null;
		}

		/// <summary>
		/// Resets only while a controller is held, that is, between Set and Clear.
		/// </summary>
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
