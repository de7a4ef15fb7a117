/*
 * Serializable reference to a named bone, chosen by the index of the actor it belongs to.
 */
using System;
using ValdeNor.ActorSystem;

namespace ValdeNor.Cutscene
{
	[Serializable]
	public struct ActorPointData
	{
		[ActorIndex]
		public int actorIndex;

		[ActorBoneName]
		public string name;
	}
}
