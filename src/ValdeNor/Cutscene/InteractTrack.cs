/*
 * Resolves the actor's interact controller, exposes it as the track's Entity, and clears it on
 * terminate.
 */
using UnityEngine;
using CynoTra;

using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.InteractModule;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// インタラクト用トラック.
	/// </summary>
	public sealed class InteractTrack : ActorTrack
	{
		private ActorInteractController controller;

		#region TimelineTrack
		protected override void OnInitialize()
		{
			// Looked up only while no controller is held, so it is kept across repeated
			// initialization until OnTerminate.
			if (controller == null)
			{
				// ActorCache, when set, takes precedence over the parent ActorGroup's actor.
				if (ActorCache != null)
				{
					controller = ActorCache.Interaction;
				}
				else
				{
					var actorGroup = parent as ActorGroup;
					if (actorGroup)
					{
						var actor = actorGroup.GetActor();
						controller = actor ? actor.Interaction : null;
					}
				}
			}
			base.OnInitialize();
		}

		public override bool IsInitialized
		{
			get
			{
				// Reports initialized only once a controller has been found.
				return controller;
			}
		}

		protected override void OnTerminate()
		{
			base.OnTerminate();

			controller = null;
		}

		public override object Entity
		{
			get
			{
				return controller;
			}
		}
		#endregion
	}
}
