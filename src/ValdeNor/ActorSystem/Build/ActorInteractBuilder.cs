/*
 * Adds the interaction controller to the skeleton's GameObject. It passes the IK controller
 * already on that object, an interaction context asset and the character id. Build loads the
 * context directly, while yBuildAsync loads it through the asset loader and creates the controller
 * when the context arrives.
 */
using System.Collections;
using ValdeNor.ActorSystem.IKModule;
using ValdeNor.ActorSystem.InteractModule;
using UniRx;
using UnityEngine;

namespace ValdeNor.ActorSystem.Build
{
    public class ActorInteractBuilder : ActorModuleBuilder
    {
        public ActorInteractBuilder(ActorBuildWork work)
            : base(work)
        {
        }

        public override void Build(ActorContext.Option option = null)
        {
            // An IK controller is found here only if ActorIKBuilder has already run. Otherwise
            // GetComponent returns null, and null is passed on.
            var ikController = work.skeleton.gameObject.GetComponent<ActorIKController>();
            var context = ActorInteractContext.Load();
            ActorInteractController.Create(work.skeleton.gameObject, work.skeleton, context, ikController, work.context.CharaId);
        }

        public override IEnumerator yBuildAsync(ActorContext.Option option = null)
        {
            var ikController = work.skeleton.gameObject.GetComponent<ActorIKController>();
            // The IK lookup runs before this load starts, so the component must already exist when
            // the coroutine begins.
            yield return VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<ActorInteractContext>("Actor/Settings/ActorInteractContext")
                .Do(context => { ActorInteractController.Create(work.skeleton.gameObject, work.skeleton, context, ikController, work.context.CharaId); })
                .ToYieldInstruction();
        }
    }
}
