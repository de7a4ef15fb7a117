/*
 * Resolves the dance controller of the parent ActorGroup's actor and exposes it as the track's
 * Entity.
 */
using UnityEngine;
using CynoTra;

using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.DanceModule;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// モーション用トラック.
	/// </summary>
	public sealed class MotionTrack : ActorTrack
	{
		private ActorDanceController danceController;

		#region TimelineTrack
		protected override void OnInitialize()
		{
			// Looked up only while none is held; OnTerminate clears it for the next
			// initialization.
			if (danceController == null)
			{
				var actorGroup = parent as ActorGroup;
				if (actorGroup)
				{
					var actor = actorGroup.GetActor();
					// A parent that is not an ActorGroup, or a missing actor, leaves the
					// controller null and the track uninitialized.
					danceController = actor ? actor.Dance : null;
				}
			}

			base.OnInitialize();
		}

		public override bool IsInitialized
		{
			get
			{
				return danceController;
			}
		}

		protected override void OnTerminate()
		{
			base.OnTerminate();

			danceController = null;
		}

		public override object Entity
		{
			get
			{
				return danceController;
			}
		}
		#endregion
	}
}
