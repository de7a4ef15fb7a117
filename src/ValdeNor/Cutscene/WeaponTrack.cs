/*
 * Resolves the dance controller of the parent ActorGroup's actor in the same way as MotionTrack,
 * and exposes it as the track's Entity.
 */
using UnityEngine;
using CynoTra;
using ValdeNor.Cutscene;

using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.DanceModule;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 武器用トラック.
	/// </summary>
	public sealed class WeaponTrack : ActorTrack
	{
		private ActorDanceController danceController;

		#region TimelineTrack
		protected override void OnInitialize()
		{
			if (danceController == null)
			{
				// A parent that is not an ActorGroup, or a missing actor, leaves the controller
				// null and the track uninitialized.
				var actorGroup = parent as ActorGroup;
				if (actorGroup)
				{
					var actor = actorGroup.GetActor();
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

			// Dropping the reference makes the next OnInitialize look the controller up again.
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
