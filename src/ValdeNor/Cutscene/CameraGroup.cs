/*
 * Fetches the cutscene camera from the player on initialization and offers it through GetCamera
 * and Entity.
 */
using CynoTra;
using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 
	/// TimelineGroup拡張クラス.
	/// 
	/// </summary>
	public sealed class CameraGroup : TimelineGroup
	{
		private CutsceneCamera targetCamera;

		protected override void OnInitialize()
		{
			// The lookup is skipped once a camera is held; OnTerminate clears it, so the next
			// initialization fetches the camera again.
			if (!targetCamera)
			{
				InitCamera();
			}

			base.OnInitialize();
		}

		public override bool IsInitialized
		{
			get
			{
				return targetCamera;
			}
		}

		protected override void OnTerminate()
		{
			base.OnTerminate();
			targetCamera = null;
		}

		public CutsceneCamera GetCamera()
		{
			return targetCamera;
		}

		public override object Entity
		{
			get
			{
				return targetCamera;
			}
		}

		#region Function
		private void InitCamera()
		{
			var player = CutsceneUtility.GetPlayer(timelineData);
			if (player == null)
			{
				// With no player or no camera, a warning is logged and targetCamera stays null, so
				// IsInitialized reports false.
				Debug.LogWarning("CutscenePlayer not found");
				return;
			}

			targetCamera = player.GetCamera();
			if (targetCamera == null)
			{
				Debug.LogWarning("Cutscene has not Camera.");
				return;
			}
		}
		#endregion
	}
}
