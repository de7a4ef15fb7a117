/*
 * Hooks called before and after an Actor is built, and when it is destroyed.
 */
namespace ValdeNor.ActorSystem
{
	public interface IActorEventHandler
	{
		void OnPreprocessBuild(Actor actor);

		void OnPostprocessBuild(Actor actor);

		void OnDestroied(Actor actor);
	}
}
