/*
 * Adds IK parts to an actor per context and removes them again. Create adds the component and
 * starts with empty lists. Awake rebuilds parts for any contexts already in the serialized list.
 * Add and Remove keep contextList, the skeleton's extra bones and the parts list in step.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValdeNor.ActorSystem.IKModule
{
    public class ActorIKController : MonoBehaviour
    {
        [SerializeField]
        private ActorSkeleton skeleton;

        [SerializeField]
        private List<ActorIKContext> contextList;

        [SerializeField]
        private List<ActorIKPart> parts;

        public static ActorIKController Create(GameObject owner, ActorSkeleton skeleton)
        {
            var ret = owner.AddComponent<ActorIKController>();
            ret.Setup(skeleton);
            return ret;
        }

        private void Setup(ActorSkeleton skeleton)
        {
            contextList = new List<ActorIKContext>();
            parts = new List<ActorIKPart>();
            this.skeleton = skeleton;
        }

        private void Awake()
        {
            // Copies the list first because CreateIKController adds each context back, which would
            // otherwise modify the list being iterated.
            if(contextList != null)
            {
                var loaded = new List<ActorIKContext>(contextList);
                contextList.Clear();
                for(var i=0; i<loaded.Count; i++)
                {
                    CreateIKController(loaded[i]);
                }
            }
        }

        public void Add(ActorIKContext context)
        {
            // A context already added is ignored, so its bones and parts are never built twice.
            if (contextList.Contains(context))
            {
                return;
            }

            CreateIKController(context);
        }

        private void CreateIKController(ActorIKContext context)
        {
            contextList.Add(context);
            skeleton.AddBone(context.bones);

            for(var i=0; i<context.parts.Length; i++)
            {
                var part = ActorIKPart.Create(ref context.parts[i], skeleton);
                // Parts that ActorIKPart.Create cannot build are skipped, so parts can hold fewer
                // entries than the context defines.
                if (part != null)
                {
                    parts.Add(part);
                }
            }
        }

        public void Remove(ActorIKContext context)
        {
            if (!contextList.Contains(context))
            {
                return;
            }

            contextList.Remove(context);

            for (var i=0; i<context.parts.Length; i++)
            {
                // Parts are matched by IK id, and only the first part with that id is destroyed
                // for each context entry.
                var partIndex = parts.FindIndex(p => p.IKID == context.parts[i].part);
                if(partIndex >= 0)
                {
                    DestroyImmediate(parts[partIndex]);
                    parts.RemoveAt(partIndex);
                }
            }
            skeleton.RemoveBone(context.bones);
        }

        /// <summary>
        /// Unity also calls a public Reset in the editor when the component is added or reset from
        /// the Inspector. Here it removes control points from the parts of the registered contexts
        /// and then sets every weight of every part to 1.
        /// </summary>
        public void Reset()
        {
            for (var i=0; i<contextList.Count; i++)
            {
                for (var k=0; k<contextList[i].parts.Length; k++)
                {
                    var partIndex = parts.FindIndex(p => p.IKID == contextList[i].parts[k].part);
                    if(partIndex >= 0)
                    {
                        parts[partIndex].DestroyOnlyControlPoint();
                    }
                }
            }

            if (parts != null && parts.Count > 0)
            {
                foreach (var ik in parts)
                {
                    int size = ik.Count;
                    var percents = new float[size];
                    for (int j = 0; j < percents.Length; j++)
                        percents[j] = 1f;

                    ik.SetIKWeights(percents);
                }
            }
        }

        public int Count => parts.Count;

        public ActorIKPart this[int index] => parts[index];

        /// <summary>
        /// Returns the first part with the id, or null when there is none.
        /// </summary>
        public ActorIKPart this[ActorIKID ikID] => parts.Find(i => i.IKID == ikID);
    }
}
