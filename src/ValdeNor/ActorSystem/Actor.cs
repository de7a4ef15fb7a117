/*
 * Creates a character object, builds it in stages and then exposes its modules. CreateAsync makes
 * a GameObject with this component and returns its build as an observable. BuildAsyncAsObservable
 * wraps the coroutine yBuildAsync, which gets a plan from the context and runs every module
 * builder in order. It then lets each builder finish with OnPostbuild and caches the modules found
 * on the skeleton's object. IActorEventHandler components on the actor's own object are told when
 * the build starts, when it ends and when the actor is destroyed. The accessors only read the
 * cached fields, so they read null until a build has reached CacheModules.
 */
using System;
using System.Collections;
using Framework.SpringBones;
using ValdeNor.ActorSystem.Build;
using ValdeNor.ActorSystem.DanceModule;
using ValdeNor.ActorSystem.FacialModule;
using ValdeNor.ActorSystem.HeadLookModule;
using ValdeNor.ActorSystem.IKModule;
using ValdeNor.ActorSystem.InteractModule;
using ValdeNor.ActorSystem.PoseModule;
using ValdeNor.ActorSystem.ShadingModule;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem
{
    /// <summary>
    /// A 3D character: builds its skeleton, parts and modules from a context, then gives access to
    /// each module. A module left out of the build reads null.
    /// </summary>
    public class Actor : MonoBehaviour
    {
        private IActorContext context;
        private ActorSkeleton skeleton;
        private SpringManager spring;
        private ActorHeadLookController headLook;
        private ActorFacialController facial;
        private ActorLipSyncController lipSync;
        private ActorIKController ik;
        private ActorInteractController interaction;
        private ActorDanceController dance;
        private ActorPoseController pose;
        private ActorShadingController shading;

        /// <summary>
        /// アクターを生成して非同期で構築する
        /// </summary>
        /// <param name="context">コンテキスト</param>
        /// <param name="layer">アクターのレイヤー</param>
        /// <param name="disable">除外したいモジュール</param>
        /// <returns>構築が終わったアクターを一度流す</returns>
        public static IObservable<Actor> CreateAsync(IActorContext context, int layer, ActorContext.Module disable = ActorContext.Module.None)
        {
            // The D2 format pads the id to at least two digits, so CharaId 7 gives "Actor07" and
            // 123 gives "Actor123".
            var owner = new GameObject(string.Format("Actor{0:D2}", context.CharaId), typeof(Actor));
            // Only the new root object gets this layer; children added later by the build do not,
            // and SetLayer below is how to cover them.
            owner.layer = layer;
            var actor = owner.GetComponent<Actor>();
            // Select swaps the build's Unit for the actor itself, so subscribers receive the
            // finished Actor once.
            return actor.BuildAsyncAsObservable(context, disable).Select(_ => actor);
        }

        /// <summary>
        /// コンテキストからモジュールを順に非同期で構築する
        /// </summary>
        /// <param name="context">コンテキスト</param>
        /// <param name="disable">除外したいモジュール</param>
        /// <param name="option">オプション</param>
        /// <returns>構築が終わると一度流れて完了する</returns>
        public IObservable<Unit> BuildAsyncAsObservable(IActorContext context, ActorContext.Module disable = ActorContext.Module.None, ActorContext.Option option = null)
        {
            // Observable.FromCoroutine is cold: nothing builds until someone subscribes, and every
            // subscription runs the whole build again.
            return Observable.FromCoroutine<Unit>(observer => yBuildAsync(context, disable, option, observer));
        }

        private IEnumerator yBuildAsync(IActorContext context, ActorContext.Module disable, ActorContext.Option option, IObserver<Unit> observer)
        {
            // The context is stored before the handlers run, so Context can already be read during
            // OnPreprocessBuild.
            this.context = context;
            var plan = context.CreatePlan(gameObject, disable, option);

            // The handlers are fetched anew at each stage, so a handler a builder adds during the
            // build still receives OnPostprocessBuild.
            foreach (var handler in GetComponents<IActorEventHandler>())
            {
                handler.OnPreprocessBuild(this);
            }

            // The core builder comes first in the plan; the others rely on the skeleton it makes.
            for (int i = 0; i < plan.modules.Count; ++i)
            {
                // Each builder's coroutine is awaited before the next starts, so builders never
                // run side by side.
                yield return plan.modules[i].yBuildAsync(plan.option);
            }

            // Post-build runs only after every builder has finished, so OnPostbuild can rely on
            // all the other modules existing.
            for (int i = 0; i < plan.modules.Count; ++i)
            {
                plan.modules[i].OnPostbuild();
            }

            CacheModules(plan.work);

            foreach (var handler in GetComponents<IActorEventHandler>())
            {
                handler.OnPostprocessBuild(this);
            }

            // The stream emits once and completes only after the post-processing handlers have
            // returned.
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// The builders add every module to the skeleton's object.
        /// </summary>
        private void CacheModules(ActorBuildWork work)
        {
            // With no skeleton there is no object to look modules up on, so every lookup is
            // skipped.
            skeleton = work.skeleton;
            if (skeleton == null)
            {
                return;
            }

            // GetComponent returns null for a module the plan left out, and that null is what the
            // matching accessor then reports.
            var owner = skeleton.gameObject;
            spring = owner.GetComponent<SpringManager>();
            headLook = owner.GetComponent<ActorHeadLookController>();
            facial = owner.GetComponent<ActorFacialController>();
            lipSync = owner.GetComponent<ActorLipSyncController>();
            ik = owner.GetComponent<ActorIKController>();
            interaction = owner.GetComponent<ActorInteractController>();
            dance = owner.GetComponent<ActorDanceController>();
            pose = owner.GetComponent<ActorPoseController>();
            shading = owner.GetComponent<ActorShadingController>();
        }

        private void OnDestroy()
        {
            // Handlers are notified before Unity tears down the object's other components.
            foreach (var handler in GetComponents<IActorEventHandler>())
            {
                handler.OnDestroied(this);
            }
        }

        /// <summary>
        /// 構築済みかどうか
        /// </summary>
        public bool IsSetup()
        {
            // This is false before any build, and stays false until the skeleton itself reports
            // that it is set up.
            return skeleton != null && skeleton.IsSetup();
        }

        /// <summary>
        /// 自身と子のレイヤーを設定する
        /// </summary>
        public void SetLayer(int layer)
        {
            SetLayer(transform, layer);
        }

        /// <summary>
        /// The recursion is depth-first and reaches every descendant at any depth, including
        /// objects a build has added under this transform.
        /// </summary>
        private static void SetLayer(Transform node, int layer)
        {
            node.gameObject.layer = layer;
            for (int i = 0; i < node.childCount; ++i)
            {
                SetLayer(node.GetChild(i), layer);
            }
        }

        public IActorContext Context { get { return context; } }

        public ActorSkeleton Skeleton { get { return skeleton; } }

        public SpringManager Spring { get { return spring; } }

        public ActorHeadLookController HeadLook { get { return headLook; } }

        /// <summary>
        /// Blink is reached through this controller, so it reads null whenever this does.
        /// </summary>
        public ActorFacialController Facial { get { return facial; } }

        /// <summary>
        /// まばたき(表情モジュールのもの)
        /// </summary>
        public ActorBlinkController Blink { get { return facial ? facial.Blink : null; } }

        public ActorLipSyncController LipSync { get { return lipSync; } }

        public ActorIKController IK { get { return ik; } }

        public ActorInteractController Interaction { get { return interaction; } }

        public ActorDanceController Dance { get { return dance; } }

        public ActorPoseController Pose { get { return pose; } }

        public ActorShadingController Shading { get { return shading; } }
    }
}
