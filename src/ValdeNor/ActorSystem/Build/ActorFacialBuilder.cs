/*
 * Adds facial animation to a built actor. An ActorFacialController is set up from a per-character
 * preset, eye light parameters, a texture database, the face part's facial context, the actor's
 * renderers and its animator, and auto blink is then switched on. Optionally, an
 * ActorLipSyncController is also added and given that facial controller. Build loads everything
 * synchronously. yBuildAsync starts the four loads together, waits for all of them with Zip, and
 * then adds the controllers in sequence. Both paths log an error and stop when the face part has
 * no facial context.
 */
using System.Collections;
using ValdeNor.ActorSystem.FacialModule;
using UniRx;
using UnityEngine;

namespace ValdeNor.ActorSystem.Build
{
    public sealed class ActorFacialBuilder : ActorModuleBuilder
    {
        /// <summary>
        /// Read only when the lip sync step runs, so set it before calling Build or yBuildAsync.
        /// </summary>
        public bool lipSyncEnabled;

        public ActorFacialBuilder(ActorBuildWork work)
            : base(work)
        {
        }

        public override void Build(ActorContext.Option option = null)
        {
            // Checked before any component is added, so a face without facial data gets neither
            // the facial controller nor lip sync.
            if (work.face.facialContext == null)
            {
                Debug.LogError("FacePat has no FacialContext");
                return;
            }

            // まばたきコントローラの生成
            // プリセット取得
            var preset = ActorFacialPreset.Load(work.context.CharaId);
            // After logging, a fixed preset asset is loaded, so setup continues for a character
            // that has no preset of its own.
            if (preset == null)
            {
                Debug.LogErrorFormat("キャラ[{0}]のFacialMasterがない", work.context.CharaId);
                preset = Resources.Load<ActorFacialPreset>("Actor/Facial/ActorFacialPreset_00");
            }

            // 目の色設定取得
            var param = Resources.Load<ActorEyeLightParam>(string.Format("Actor/Settings/ActorEyeLightParam{0:D3}", work.context.CharaId));

            // テクスチャ差し替え用DB取得
            var db = ActorFacialDB.Load();
            // The controller goes on the skeleton's GameObject. The lip sync controller below is
            // added to the same object and receives this instance.
            var facial = work.skeleton.gameObject.AddComponent<ActorFacialController>();
            facial.Setup(db, work.face.facialContext, preset, param, work.renderers, work.skeleton.Animator);
            // Auto blink is switched on only after Setup has run.
            facial.Blink.IsAutoBlink = true;

            // 口パク
            if (lipSyncEnabled)
            {
                var lipsyncContext = ActorLipSyncContext.Load();
                // Uses Unity's object truth test, so a missing context skips lip sync without
                // logging anything.
                if (lipsyncContext)
                {
                    var lipsyncController = work.skeleton.gameObject.AddComponent<ActorLipSyncController>();
                    lipsyncController.Setup(lipsyncContext, work.renderers, facial);
                }
            }
        }

        /// <summary>
        /// Like Build, this path adds the lip sync controller only when lipSyncEnabled is set
        /// and its context loaded.
        /// </summary>
        public override IEnumerator yBuildAsync(ActorContext.Option option = null)
        {
            if (work.face.facialContext == null)
            {
                Debug.LogError("FacePat has no FacialContext");
                yield break;
            }

            // All four loads start here, before the first yield. Zip emits once each source has
            // produced a value, combining the values into one anonymous object.
            var presetObservable = ActorFacialPreset.LoadAsync(work.context.CharaId);
            // Uses the same per-character asset path as Build. For example, CharaId 7 gives
            // ActorEyeLightParam007.
            var paramObservable = VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<ActorEyeLightParam>(string.Format("Actor/Settings/ActorEyeLightParam{0:D3}", work.context.CharaId));
            var dbObservable = ActorFacialDB.LoadAsync();
            // The lip sync context is loaded even when lipSyncEnabled is false. The flag is
            // checked only after all loads finish.
            var lipsyncObservable = ActorLipSyncContext.LoadAsync();
            yield return Observable.Zip(presetObservable, paramObservable, dbObservable, lipsyncObservable, (preset, param, db, lipsyncContext) =>
                {
                    return new
                            {
                                ActorFacialPreset = preset,
                                ActorEyeLightParam = param,
                                ActorFacialDB = db,
                                LipsyncContext = lipsyncContext
                            };
                })
                .ContinueWith(src =>
                {
                    // The controller is added only after all loads have produced values, so a load
                    // that never emits leaves no facial component behind.
                    var facial = work.skeleton.gameObject.AddComponent<ActorFacialController>();
                    // When SetupAsync emits, auto blink is switched on, and then the facial
                    // controller and lip sync context are passed on together as one value to the
                    // next step.
                    return facial.SetupAsync(
                            src.ActorFacialDB,
                            work.face.facialContext,
                            src.ActorFacialPreset,
                            src.ActorEyeLightParam,
                            work.renderers,
                            work.skeleton.Animator)
                        .Do(_ => facial.Blink.IsAutoBlink = true)
                        .SelectMany(_ => Observable.Return(new
                            {
                                LipsyncContext = src.LipsyncContext,
                                ActorFacialController = facial
                            }));
                })
                .ContinueWith(src =>
                {
                    // 口パク
                    if (lipSyncEnabled && src.LipsyncContext)
                    {
                        var lipsyncController = work.skeleton.gameObject.AddComponent<ActorLipSyncController>();
                        lipsyncController.Setup(src.LipsyncContext, work.renderers, src.ActorFacialController);
                    }
                    // The coroutine resumes after this unit is emitted and the chain completes.
                    return Observable.ReturnUnit();
                }).ToYieldInstruction();
        }
    }
}
