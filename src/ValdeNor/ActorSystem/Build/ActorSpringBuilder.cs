/*
 * Builds spring-bone physics for every selected part that carries a spring context, then adds one
 * SpringManager holding all of the resulting connections. Parts are handled in a fixed order:
 * hair, face, top, bottom, then the three accessories. For each part, the builder adds the part's
 * bones to the skeleton, creates colliders, creates spring bones that find those colliders by
 * name, and creates connections that pick bones by index. Each step finds transforms by name
 * through the skeleton indexer, and adding the part's bones comes before any of those lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Framework.SpringBones;
using ValdeNor.ActorSystem.SpringModule;
using UnityEngine;

namespace ValdeNor.ActorSystem.Build
{
    public class ActorSpringBuilder : ActorModuleBuilder
    {
        public ActorSpringBuilder(ActorBuildWork work)
            : base(work)
        {
        }

        public override void Build(ActorContext.Option option = null)
        {
            // Shared across all parts, so the single SpringManager below receives every connection
            // in part order.
            var connectionList = new List<SpringConnection>();

            // 各パーツのスプリング設定
            CreateSpringModule(ActorPartID.Hair, connectionList);
            CreateSpringModule(ActorPartID.Face, connectionList);
            CreateSpringModule(ActorPartID.Top, connectionList);
            CreateSpringModule(ActorPartID.Bottom, connectionList);
            CreateSpringModule(ActorPartID.Accessory0, connectionList);
            CreateSpringModule(ActorPartID.Accessory1, connectionList);
            CreateSpringModule(ActorPartID.Accessory2, connectionList);

            // スプリングボーンの更新クラス追加
            var springManager = work.skeleton.gameObject.AddComponent<SpringManager>();
            // May contain null entries where a connection's transform was not found, because
            // AddSpringConnection returns null in that case.
            springManager.springConnections = connectionList.ToArray();
        }

        public override IEnumerator yBuildAsync(ActorContext.Option option = null)
        {
            Build();
            yield return null;
        }

        /// <summary>
        /// 指定したパーツのスプリングモジュールを生成
        /// </summary>
        private void CreateSpringModule(ActorPartID partId, List<SpringConnection> connectionList)
        {
            // 当該パーツ選択確認
            var parts = work[partId];
            // No part is selected in this slot, so nothing is added for it.
            if (parts == null) return;

            // スプリングコンテキスト取得
            var springContext = parts.springContext;
            // A part without spring data is skipped before any bone is added to the skeleton.
            if (springContext == null) return;

            // ボーン追加
            work.skeleton.AddBone(springContext.boneContext);

            // スプリングコライダー生成
            var colliders = Array.ConvertAll(springContext.colliders, AddSpringCollider);

            // スプリングボーン生成
            var springBones = Array.ConvertAll(springContext.bones, i => AddSpringBone(i, colliders));

            // スプリングコネクション追加
            var connections = Array.ConvertAll(springContext.connections, i => AddSpringConnection(partId, i, springBones));
            // Null connections from unresolved transforms are added as well, which keeps the
            // entries in the same order as the context.
            connectionList.AddRange(connections);
        }

        /// <summary>
        /// スプリングコライダー生成
        /// </summary>
        private SpringCollider AddSpringCollider(SpringColliderContext context)
        {
            // An unresolved name yields null. AddSpringBone skips such nulls when it matches
            // collider names.
            var transform = work.skeleton[context.name];
            if (transform == null) return null;

            // Colliderを生成
            var collider = transform.GetComponent<SpringCollider>();
            // An existing collider on the transform is reused with its radius and length
            // unchanged. If two parts name the same transform, the first part's settings stay in
            // place.
            if (!collider)
            {
                collider        = transform.gameObject.AddComponent<SpringCollider>();
                collider.radius = context.radius;
                collider.length = context.length;
            }

            return collider;
        }

        /// <summary>
        /// スプリングボーン生成
        /// </summary>
        private SpringBone AddSpringBone(SpringBoneContext context, SpringCollider[] colliders)
        {
            var transform = work.skeleton[context.name];
            // A null here stays in the springBones array and can be picked up by a connection
            // through boneIndexes.
            if (transform == null) return null;

            // ボーン生成
            var bone                = transform.gameObject.AddComponent<SpringBone>();
            bone.childBone          = work.skeleton[context.childBoneName];
            // Each collider name maps to the first built collider whose GameObject has that name,
            // or to null. For example, names [a, b] with only a built give [colliderA, null].
            bone.colliders          = Array.ConvertAll(context.colliderNames, colliderName => Array.Find(colliders, collider => collider != null && collider.name == colliderName));
            bone.stiffnessForce     = context.stiffnessForce;
            bone.dragForce          = context.dragForce;
            bone.springForce        = context.springForce;
            bone.checkCollision     = context.checkCollision;
            bone.radius             = context.radius;
            bone.freezeAxis         = context.freezeAxis;

            return bone;
        }

        /// <summary>
        /// スプリングコネクション生成
        /// </summary>
        private SpringConnection AddSpringConnection(
            ActorPartID partId,
            SpringConnectionContext context,
            SpringBone[] bones)
        {
            var transform = work.skeleton[context.name];
            if (transform == null) return null;

            // Every connection component goes on the skeleton's reference root. The named
            // transform is only checked for existence.
            var connection              = work.skeleton.ReferenceRoot.gameObject.AddComponent<ActorSpringConnection>();
            connection.partId           = partId;
            // Indexes refer to this part's springBones array in context order. For example, [0, 2]
            // picks the first and third bones, and either may be null if its transform was
            // missing. An index outside the array throws.
            connection.springBones      = Array.ConvertAll(context.boneIndexes, i => bones[i]);
            connection.dynamicRatio     = context.dynamicRatio;
            return connection;
        }
    }
}
