using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.ActorSystem.Build
{
    /// <summary>
    /// What the module builders of one actor share while it is built: the owner, the context, the
    /// skeleton and renderers the core builder makes, and the part data loaded for each part.
    /// </summary>
    public class ActorBuildWork
    {
        public readonly GameObject owner;
        public readonly IActorContext context;

        public ActorSkeleton skeleton;
        public ActorRenderers renderers;

        private readonly Dictionary<ActorPartID, ActorPartsData> parts = new Dictionary<ActorPartID, ActorPartsData>();

        public ActorBuildWork(GameObject owner, IActorContext context)
        {
            this.owner = owner;
            this.context = context;
        }

        /// <summary>
        /// The data loaded for a part; null for a part that was not loaded.
        /// </summary>
        public ActorPartsData this[ActorPartID partId]
        {
            get
            {
                ActorPartsData data;
                parts.TryGetValue(partId, out data);
                return data;
            }
            set { parts[partId] = value; }
        }

        /// <summary>
        /// The face part, which carries the facial context.
        /// </summary>
        public ActorPartsData face { get { return this[ActorPartID.Face]; } }
    }
}
