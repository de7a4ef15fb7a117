/*
 * Binds a timeline group to one cutscene actor, chosen by actorIndex from the player of the
 * group's CutsceneData, and exposes it to child tracks through GetActor. Initialization caches
 * only an actor that exists and reports IsSetup, then adds the group's IK context to it.
 * Termination removes that context and calls RemoveWeapon on the actor's Dance module when
 * present. It then drops the cache, so the next initialization looks the actor up again.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.IKModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// アクター全般に対するグループ
    /// グループ単位でアクターに対するIKを設定可能にしている
    /// </summary>
    public sealed class ActorGroup : TimelineGroup
    {
        [ActorIndex]
        public int actorIndex;

        [Header("IKの設定")]
        public ActorIKContext ikContext;

        private Actor actorCache = null;

        protected override void OnInitialize()
        {
            if (actorCache == null)
            {
                InitActor();
            }

            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get { return actorCache; }
        }

        protected override void OnTerminate()
        {
            TerminateActor();
            base.OnTerminate();
        }

        private void InitActor()
        {
            // A negative index leaves the group uninitialized, so tracks beneath it resolve no
            // actor.
            if (actorIndex < 0) { return; }

            var player = CutsceneUtility.GetPlayer(timelineData);
            if (player == null)
            {
                return;
            }

            var actor = player.GetActor(actorIndex);
            if (!actor || !actor.IsSetup())
            {
                return;
            }

            actorCache = actor;

            if (ikContext)
            {
                actorCache.IK.Add(ikContext);
            }
        }

        private void TerminateActor()
        {
            if (!actorCache)
            {
                return;
            }

            if (actorCache.IK && ikContext)
            {
                actorCache.IK.Remove(ikContext);
            }

            if (actorCache.Dance)
            {
                actorCache.Dance.RemoveWeapon();
            }

            actorCache = null;
        }

        public Actor GetActor() { return actorCache; }

        public override object Entity
        {
            get { return GetActor(); }
        }
    }
}
