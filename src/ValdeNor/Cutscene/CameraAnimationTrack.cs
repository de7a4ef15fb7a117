/*
 * Creates a CameraAnimationBinder aimed at the body of the parent CameraGroup's camera, exposes it
 * as the track's Entity, and destroys it on terminate.
 */
using System;

using UnityEngine;

using ValdeNor.ActorSystem;
using CynoTra;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// カメラアニメーション用トラック.
	/// </summary>
	public sealed class CameraAnimationTrack : TimelineTrack
	{
		private CameraAnimationBinder binder;

		/// <summary>FOVスケール.アニメーションがキャラ依存で作ってしまっている場合の補正値としていったん追加.</summary>
		public float fovScale = 1f;

		protected override void OnInitialize()
		{
			// 生成
			if (!binder)
			{
				var cameraGroup = parent as CameraGroup;
				// No binder is made when the parent is not a CameraGroup or it holds no camera;
				// IsInitialized then stays false.
				if (cameraGroup && cameraGroup.GetCamera())
				{
					var camera = cameraGroup.GetCamera().Body;
					if (camera)
					{
						binder = CameraAnimationBinder.Create();
						binder.Target = camera;
						// fovScale is copied only when the binder is created, so later changes to
						// the field do not reach an existing binder.
						binder.fovScale = fovScale;
					}
				}
			}

			// 親の処理.
			base.OnInitialize();
		}

		public override bool IsInitialized
		{
			get
			{
				return binder;
			}
		}

		protected override void OnTerminate()
		{
			// 親の初期化.
			base.OnTerminate();

			// 破棄.
			if (binder)
			{
				// The binder's whole GameObject is destroyed immediately and the field is cleared,
				// so the next OnInitialize creates a fresh binder.
				UnityEngine.Object.DestroyImmediate(binder.gameObject);
				binder = null;
			}
		}

		public override object Entity
		{
			get
			{
				return binder;
			}
		}
	}
}
