/*
 * Adds the IK controller to the skeleton's GameObject. The async path runs the same synchronous
 * Build and then yields one frame.
 */
using System.Collections;
using ValdeNor.ActorSystem.IKModule;
using UnityEngine;

namespace ValdeNor.ActorSystem.Build
{
    public class ActorIKBuilder : ActorModuleBuilder
    {
        public ActorIKBuilder(ActorBuildWork work)
            : base(work)
        {
        }

        public override void Build(ActorContext.Option option = null)
        {
            ActorIKController.Create(work.skeleton.gameObject, work.skeleton);
        }

        public override IEnumerator yBuildAsync(ActorContext.Option option = null)
        {
            // Build is called without the option, which it does not read anyway.
            Build();
            yield return null;
        }
    }
}
