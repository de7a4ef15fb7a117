using System.Collections.Generic;

namespace ValdeNor.ActorSystem.Build
{
    /// <summary>
    /// The module builders to run for one actor, in order, with their shared work and option.
    /// </summary>
    public class ActorBuildPlan
    {
        public ActorBuildWork work;
        public ActorContext.Option option;
        public readonly List<ActorModuleBuilder> modules = new List<ActorModuleBuilder>();
    }
}
