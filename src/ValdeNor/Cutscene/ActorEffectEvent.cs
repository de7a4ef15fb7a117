/*
 * When the event fires, spawns each listed prefab at the world position of a named bone on the
 * actor. Entries whose bone the skeleton does not resolve are skipped. The instance is not
 * parented to the bone, so it stays where it was spawned.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using System;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// エフェクト再生時イベント
    /// </summary>
    public sealed class ActorEffectEvent : TimelineEvent<Actor>
    {
        public Data[] effects = new Data[0];

        protected override void Trigger(Actor actor)
        {
            for (int i = 0; i < effects.Length; ++i)
            {
                Create(actor, ref effects[i]);
            }
        }

        private void Create(Actor actor, ref Data data)
        {
            var transform = actor.Skeleton[data.boneName];
            if (transform == null) { return; }

            // Instantiate without a position keeps the prefab's own rotation; only the position is
            // moved to the bone.
            var effect = GameObject.Instantiate(data.prefab);
            effect.transform.position = transform.position;
        }

        [Serializable] public struct Data
        {
            [ActorBoneName] public string boneName;
            public GameObject prefab;
        }
    }

    /// <summary>
    /// エフェクトトラック
    /// 汎用性は皆無、対象はアクターに貼り付けたエフェクトのみ想定
    /// </summary>
    public sealed class ActorEffectTrack : TimelineTrack { }
}
