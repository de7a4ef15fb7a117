/*
 * Describes one character by CharaId, builds an ActorBuildPlan for an owner GameObject, and
 * resolves a resource path for each ActorPartID. In CreatePlan, disable defaults to Module.None
 * and option defaults to null.
 */
using ValdeNor.ActorSystem.Build;
using UnityEngine;

namespace ValdeNor.ActorSystem
{
	public interface IActorContext
	{
		int CharaId
		{
			get;
		}

		ActorBuildPlan CreatePlan(GameObject owner, ActorContext.Module disable = ActorContext.Module.None, ActorContext.Option option = null);

		string GetResourcePath(ActorPartID partID);
	}
}
