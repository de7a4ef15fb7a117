/*
 * Holds the 3D side of a scenario scene: it builds and caches one Actor per character id, keeps a
 * CharaState per character that mirrors what scenario commands have set, and drives the camera and
 * the post-processing profile. SetCameraPosition must run first, because it records the camera
 * position and field of view that the zoom and reset methods work from. SetPostprocessProfile must
 * run before the filter methods, which do nothing while no PostProcessingBehaviour is held.
 * SetChara creates an actor with its gaze targets and animation setup. The pose, face, rotation
 * and look methods then find actors by id and return observables, several of which act only once
 * subscribed and after an optional delay.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.PostProcessing;
using DG.Tweening;
using ValdeNor;
using ValdeNor.ActorSystem;

/// <summary> シナリオの3dオブジェクトを管理するクラス </summary>
public class Scenario3d : MonoBehaviour
{
    /// <summary>
    /// Values double as child indices: SetChara creates one LookAtTarget child per value in
    /// ascending order, so LookAt can fetch a direction with GetChild((int)Direction.X).
    /// Renumbering or reordering breaks that match, and it also breaks the match with
    /// directionOffset.
    /// </summary>
    private enum Direction { Up = 0, Down = 1, Left = 2, Right = 3, UpLeft = 4, UpRight = 5, DownLeft = 6, DownRight = 7, Front = 8 };
    [SerializeField] Camera camera3d;
    [SerializeField] GameObject charaRoot;
    /// <summary>
    /// Baseline recorded by SetCameraPosition; CameraZoom measures dir from it, and CameraReset
    /// aims 100 units along +z from it.
    /// </summary>
    Vector3 initialCameraPosition = default;
    float initialFieldOfView = default;
    /// <summary>
    /// SetCameraPosition lerps the story camera's z between these by screen aspect, from cameraZmin
    /// at 4:3 toward cameraZmax as the aspect nears 16:9.
    /// </summary>
    const float cameraZmax = -71.4f;
    const float cameraZmin = -87.0f;
    /// <summary>
    /// Local offsets for the LookAtTarget children, indexed by Direction value; each sits 5 units
    /// along local +z, with x and y marking the direction.
    /// </summary>
    Vector3[] directionOffset = new Vector3[] {
        new Vector3( 0,  5, 5), // Up
        new Vector3( 0, -5, 5), // Down
        new Vector3(-5,  0, 5), // Left
        new Vector3( 5,  0, 5), // Right
        new Vector3(-5,  5, 5), // UpLeft
        new Vector3( 5,  5, 5), // UpRight
        new Vector3(-5, -5, 5), // DownLeft
        new Vector3( 5, -5, 5), // DownRight
        new Vector3( 0,  0, 5), // Front
    };
    /// <summary>
    /// Hierarchy path from the skeleton root down to the neck node; that node is what other
    /// characters look at and what CameraZoom aims at.
    /// </summary>
    const string lookedAtTargetNodeName = "chr_Reference/scl_root/chr_Hips/chr_Spine/chr_Spine1/chr_Spine2/chr_Neck";
    PostProcessingBehaviour postprocess;
    /// <summary>
    /// Captured from the profile in SetPostprocessProfile; FilterCancel writes them back.
    /// </summary>
    BloomModel.Settings bloomDefaultSettings;
    ColorGradingModel.Settings colorGradingDefaultSettings;
    /// <summary>
    /// All four maps are keyed by character id. actors and the two target maps are filled when a
    /// build in SetChara finishes, while charaStates gets its entry at the start of SetChara, so a
    /// state can exist before its actor does.
    /// </summary>
    Dictionary<ValdeNor.Scenario.CharaId, Actor> actors = new Dictionary<ValdeNor.Scenario.CharaId, Actor>();
    Dictionary<ValdeNor.Scenario.CharaId, Transform> lookAtTargets = new Dictionary<ValdeNor.Scenario.CharaId, Transform>();
    Dictionary<ValdeNor.Scenario.CharaId, Transform> lookedAtTargets = new Dictionary<ValdeNor.Scenario.CharaId, Transform>();
    Dictionary<ValdeNor.Scenario.CharaId, ValdeNor.Scenario.CharaState> charaStates = new Dictionary<ValdeNor.Scenario.CharaId, ValdeNor.Scenario.CharaState>();

    /// <summary>
    /// Returns a new CharaState built from the stored one rather than the stored instance; the
    /// indexer throws KeyNotFoundException for an id that never went through SetChara.
    /// </summary>
    public ValdeNor.Scenario.CharaState GetCharaState(ValdeNor.Scenario.CharaId charaId)
    {
        ValdeNor.Scenario.CharaState src = charaStates[charaId];
        return new ValdeNor.Scenario.CharaState(src);
    }

    /// <summary> シナリオ3dが使用する AnimationClip 群を取得/指定 </summary>
    public List<AnimationClip> AnimationClips { get; set; }

    /// <summary>
    /// キャラのアニメーションデータを読み込んで渡す
    /// </summary>
    public IDisposable OnLoadScenarioActorAnimation(ValdeNor.Scenario.CharaId charaId, Action<ValdeNor.Scenario.ScenarioActorAnimationData> onLoaded)
    {
        return ValdeNor.Scenario.ScenarioActorAnimationData.LoadAsObservable().Subscribe(onLoaded);
    }

    /// <summary> 
    /// カメラの初期化
    /// シナリオシーンの呼び出し時（Start）に1回、シナリオアタッチ後に1回呼ばれることを想定
    /// </summary>
    public void SetCameraPosition(bool isStory)
    {
        // Only the story layout moves the camera; in either case the resulting position and FOV
        // become the baseline.
        if (isStory)
        {
            const float aspectMax = 16f / 9f;
            const float aspectMin = 4f / 3f;
            var aspect = (float)Screen.width / (float)Screen.height;
            aspect = Mathf.Clamp(aspect, aspectMin, aspectMax);
            // Example: a 1.5 aspect gives t = (1.5 - 1.333) / (1.778 - 1.333) = 0.375, so z = -87
            // + 0.375 * 15.6 = -81.15, placing the camera further back on narrower screens. At
            // 16:9 or wider the clamp yields aspectMax, this branch is skipped and the scene's z
            // is kept.
            if (aspect < aspectMax)
            {
                float diffZ = Mathf.Lerp(cameraZmin, cameraZmax, (aspect - aspectMin) / (aspectMax - aspectMin));
                var pos = camera3d.transform.position;
                pos.z = diffZ;
                camera3d.transform.position = pos;
            }
        }
        // Recorded after any z change, so later zooms and resets are relative to the adjusted
        // position.
        initialCameraPosition = camera3d.transform.position;
        initialFieldOfView = camera3d.fieldOfView;
    }

    /// <summary> カメラによるポストエフェクト指定 </summary>
    public void SetPostprocessProfile(PostProcessingProfile profile)
    {
        // The behaviour is looked up on each call; when the camera has none, postprocess stays
        // null and every filter method returns early.
        postprocess = camera3d.GetComponent<PostProcessingBehaviour>();
        if (postprocess != null)
        {
            postprocess.profile = profile;
            // Defaults are taken from the newly assigned profile before any filter edits it, so
            // FilterCancel can restore them.
            bloomDefaultSettings = postprocess.profile.bloom.settings;
            colorGradingDefaultSettings = postprocess.profile.colorGrading.settings;
        }
    }

    static Action<Unit> dcb;
    static Action<Unit> dcc;

    /// <summary> キャラの登場 </summary>
    /// <param name="charaId">キャラ</param>
    /// <param name="position">登場場所</param>
    /// <param name="costumeId">衣装ID</param>
    /// <param name="poseName">ポーズ</param>
    /// <param name="dontHide">すでに表示本操作に隠す操作を行わない</param>
    /// <param name="overWritePose">ポーズを上書きするか</param>
    /// <param name="rotationY">向きを指定する</param>
    public IObservable<Unit> SetChara(ValdeNor.Scenario.CharaId charaId, Vector3 position, int costumeId = 1, string poseName = null, bool dontHide = false, bool overWritePose = true,  float? rotationY = null)
    {
        // A ReplaySubject lets a caller that subscribes after the signal still receive it and the
        // completion; when an existing actor is reused, the signal is sent before SetChara
        // returns.
        var ret = new ReplaySubject<Unit>();
        if (!charaStates.ContainsKey(charaId))
        {
            charaStates.Add(charaId, new ValdeNor.Scenario.CharaState());
        }
        // The state's position is updated on every call, whichever path follows.
        var state = charaStates[charaId];
        state.position = position;
        // costumeId 0 means keep the current costume; on a first call there is none to keep, so
        // the build below runs with costume 0.
        if (!actors.ContainsKey(charaId) && costumeId == 0)
        {
            Debug.LogError($"[{charaId.ToString()}] の最初の SetChara でコスチュームが指定されていません。");
        }

        // Shared finish for both paths: switch head tracking fully on, reset the spring, and
        // record the costume unless 0 was passed, in which case the earlier id stays.
        Action postAction = () => {
            actors[charaId].HeadLook.gameObject.GetComponent<HeadLookController>().effect = 1f;
            if (actors[charaId].Spring != null)
            {
                actors[charaId].Spring.Reset(10);
            }
            if (costumeId != 0)
            {
                state.costumeId = costumeId;
            }
        };

        // The do/while(false) runs once so the reuse path can break out past the rebuild block.
        do
        {
            // キャラのキーが存在するならコスチュームが一致するかチェック
            if (actors.ContainsKey(charaId))
            {
                // Reuse when the costume is unchanged or 0 was passed. Example: with a stored
                // costume of 2, a costumeId of 2 or 0 reuses the actor, while 3 goes to else,
                // destroys the actor and rebuilds.
                if (costumeId == 0 || charaStates[charaId].costumeId == costumeId)
                {
                    var actor = actors[charaId];
                    if (!poseName.IsNullOrEmpty())
                    {
                        // With overWritePose false, an existing pose is kept, and poseName applies
                        // only when no pose is recorded yet.
                        if (overWritePose || charaStates[charaId].poseName.IsNullOrEmpty())
                        {
                            // Zero delay and zero duration take PoseChara's immediate branch, so
                            // the blend happens during this call.
                            PoseChara(charaId, poseName, 0f, 0f).Subscribe();
                            state.poseName = poseName;
                        }
                    }
                    actor.gameObject.transform.localPosition = position;
                    if (rotationY.HasValue)
                    {
                        // The +180 degrees is added to every scenario rotation, here, in the build
                        // path and in RotateChara, so rotateY stores the scenario value without
                        // the offset.
                        actor.gameObject.transform.localRotation = Quaternion.Euler(0, rotationY.Value + 180f, 0);
                        state.rotateY = rotationY.Value;
                    }
                    postAction();
                    ret.OnNext(Unit.Default);
                    ret.OnCompleted();
                    break;
                }
                else
                {
                    // The old actor leaves the map before the rebuild, so GetActor and the costume
                    // check no longer see it while the new one loads.
                    var actor = actors[charaId];
                    actors.Remove(charaId);
                    Destroy(actor.gameObject);
                }
            }

            {
                // GameObject生成＆セットアップ
                var go = new GameObject("Actor" + charaId, typeof(Actor));
                // Actors go under charaRoot when it is set, otherwise under this object; false
                // keeps position as a local offset from that parent.
                go.transform.SetParent(charaRoot == null ? this.gameObject.transform : charaRoot.transform, false);
                go.transform.localPosition = position;
                var actorComponent = go.GetComponent<Actor>();
                ActorContext context = new ActorContext();
                // The costume load must finish before the build starts; the Subscribe callback
                // runs once the actor is built, which can be after SetChara has returned.
                context.SetCostumeAsync((int)charaId, costumeId)
                    .ContinueWith(_ => 
                        actorComponent.BuildAsyncAsObservable(context, ActorContext.Module.IK | ActorContext.Module.Interact | ActorContext.Module.Dance, new ActorContext.Option() {
                            enableHeadControll = true, 
                            lookTargetOffet = new Vector3(0, 0, -0.7f),
                        })
                    )
                    .Subscribe(_ =>
                    {
                        // 構築した Actor を保持（処理効率の向上を図るため）
                        if (actors.ContainsKey(charaId) && actors[charaId] != actorComponent)
                        {
                            // Another build for the same id may have finished in between; its
                            // actor is destroyed, so only the actor whose build finished last
                            // stays in the map.
                            Destroy(actors[charaId].gameObject);
                        }
                        actors[charaId] = actorComponent;

                        // TargetObject を設定
                        var lookAtTarget = new GameObject("LookAtTarget");
                        lookAtTarget.transform.SetParent(go.transform, false);
                        // Enum.GetValues yields Direction values in ascending order, so child i
                        // gets directionOffset[i]. The localPosition is set before SetParent with
                        // worldPositionStays false, so it is kept as the offset relative to
                        // LookAtTarget.
                        foreach (Direction direction in Enum.GetValues(typeof(Direction)))
                        {
                            var child = new GameObject(direction.ToString());
                            child.transform.localPosition = directionOffset[(int)direction];
                            child.transform.SetParent(lookAtTarget.transform, false);
                        }
                        lookAtTargets[charaId] = lookAtTarget.transform;
                        var lookedAt = actorComponent.Skeleton.gameObject.transform.Find(lookedAtTargetNodeName);
                        // When the neck node is missing, no lookedAtTargets entry is made, and
                        // other characters cannot use this one as a gaze target.
                        if (lookedAt)
                        {
                            lookedAtTargets[charaId] = lookedAt;
                        }

                        // AnimationClip を設定
                        var animation = actorComponent.Pose.Animation;
                        // AnimationClips must be assigned before a build completes, because it is
                        // searched here and all its clips are added. adv100001 is also the pose
                        // used when none is given.
                        animation.clip = AnimationClips.Find(x => x.name == "adv100001");
                        animation.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                        animation.AddClip(AnimationClips);
                        if (poseName.IsNullOrEmpty())
                        {
                            poseName = "adv100001";
                        }
                        animation.Play(poseName);
                        // With zero delay and duration, PoseChara sets this clip's weight to 1 at
                        // once through BlendPose.
                        PoseChara(charaId, poseName, 0f, 0f).Subscribe();
                        state.poseName = poseName;
                        animation.PrepareAdditiveAnimation();

                        // 初期姿勢決定
                        actorComponent.HeadLook.LockOn = true;
                        var transform = go.transform;
                        transform.eulerAngles = new Vector3(0, (rotationY ?? 0f) + 180f, 0); // 初期向きをカメラに向けておく
                        // The initial euler includes the +180 offset, so the stored rotateY is the
                        // scenario rotation, 0 when none is given.
                        state.rotateY = rotationY ?? 0f;

                        postAction();
                        ret.OnNext(Unit.Default);
                        ret.OnCompleted();
                    });
            }
        } while (false);

        ret.Publish().Connect();
        // Callers get a read-only view; because values are replayed, subscribing after completion
        // still delivers Unit and the completion.
        return ret.AsObservable();
    }

    /// <summary>
    /// Hides the actor by moving the head's parent to local y 1000 rather than deactivating it, so
    /// the actor stays built and its components keep running. ShowActor sets y back to 0, so any
    /// other y value there before hiding is lost.
    /// </summary>
    void HideActor(Actor actor)
    {
        // 頭の位置を遠くに移動
        var pos = actor.HeadLook.gameObject.transform.parent.localPosition;
        pos.y = 1000;
        actor.HeadLook.gameObject.transform.parent.localPosition = pos;
    }

    void ShowActor(Actor actor)
    {
        // 頭の位置を元に戻す
        var pos = actor.HeadLook.gameObject.transform.parent.localPosition;
        pos.y = 0;
        actor.HeadLook.gameObject.transform.parent.localPosition = pos;
    }

    /// <summary>
    /// Returns null instead of throwing when the id has no actor yet, for example while its first
    /// build is still loading.
    /// </summary>
    public Actor GetActor(ValdeNor.Scenario.CharaId charaId)
    {
        return actors.ContainsKey(charaId) ? actors[charaId] : null;
    }

    /// <summary>
    /// Aims the camera at one character's neck, or at the midpoint of two necks, and narrows the
    /// FOV to initialFieldOfView / scale, so 30 degrees at scale 2 becomes 15. The camera position
    /// is not changed; dir reports the vector from the baseline position to the look point, divided
    /// by scale, for the caller to use.
    /// </summary>
    public IObservable<Unit> CameraZoom(ValdeNor.Scenario.CameraTarget cameraTarget, ValdeNor.Scenario.CameraTarget cameraTarget2, float duration, float scale, Ease ease, out Vector3 dir)
    {
        // CameraTarget values are cast straight to CharaId, so the two enums must share numbers;
        // the actor must exist or the indexer throws.
        var charaId = (ValdeNor.Scenario.CharaId)cameraTarget;
        var pos = actors[charaId].Skeleton.gameObject.transform.Find(lookedAtTargetNodeName).position;
        if (cameraTarget2 != ValdeNor.Scenario.CameraTarget.None)
        {
            var charaId2 = (ValdeNor.Scenario.CharaId)cameraTarget2;
            pos = (pos + actors[charaId2].Skeleton.gameObject.transform.Find(lookedAtTargetNodeName).position) * 0.5f;
        }
        // At scale 1 the target is replaced by a point one unit along +z from the camera's current
        // position, so the camera turns to face straight along +z.
        if (Mathf.Approximately(scale, 1.0f))
        {
            pos = camera3d.transform.position + new Vector3(0.0f, 0.0f, 1.0f);
        }
        dir = (pos - initialCameraPosition) / scale;
        // A zero duration applies the FOV and rotation immediately and returns an observable that
        // emits at once. Otherwise both tweens run together and the result emits when both have
        // finished.
        if (!Mathf.Approximately(duration, 0))
        {
            return Observable.WhenAll(
                camera3d.DOFieldOfView(initialFieldOfView / scale, duration).SetEase(ease).AsObservable(),
                camera3d.transform.DOLookAt(pos, duration).SetEase(ease).AsObservable()
            );
        }
        else
        {
            camera3d.fieldOfView = initialFieldOfView / scale;
            camera3d.transform.LookAt(pos);
            return Observable.ReturnUnit();
        }
    }

    /// <summary>
    /// Works like the two-target overload, but the look point takes x and z from position and only
    /// y from the character's neck. This overload has no scale-1 special case.
    /// </summary>
    public IObservable<Unit> CameraZoom(ValdeNor.Scenario.CameraTarget cameraTarget, Vector3 position, float duration, float scale, Ease ease, out Vector3 dir)
    {
        var charaId = (ValdeNor.Scenario.CharaId)cameraTarget;
        var pos = actors[charaId].Skeleton.gameObject.transform.Find(lookedAtTargetNodeName).position;
        pos = new Vector3(position.x, pos.y, position.z);
        dir = (pos - initialCameraPosition) / scale;
        if (!Mathf.Approximately(duration, 0))
        {
            return Observable.WhenAll(
                camera3d.DOFieldOfView(initialFieldOfView / scale, duration).SetEase(ease).AsObservable(),
                camera3d.transform.DOLookAt(pos, duration).SetEase(ease).AsObservable()
            );
        }
        else
        {
            camera3d.fieldOfView = initialFieldOfView / scale;
            camera3d.transform.LookAt(pos);
            return Observable.ReturnUnit();
        }
    }

    /// <summary>
    /// Restores the baseline FOV and turns the camera toward a point 100 units along +z from its
    /// baseline position, either tweened or at once as in CameraZoom.
    /// </summary>
    public IObservable<Unit> CameraReset(float duration, Ease ease)
    {
        if (!Mathf.Approximately(duration, 0))
        {
            return Observable.WhenAll(
                camera3d.DOFieldOfView(initialFieldOfView, duration).SetEase(ease).AsObservable(),
                camera3d.transform.DOLookAt(initialCameraPosition + new Vector3(0f, 0f, 100f), duration).SetEase(ease).AsObservable()
            );
        }
        else
        {
            camera3d.fieldOfView = initialFieldOfView;
            camera3d.transform.LookAt(initialCameraPosition + new Vector3(0f, 0f, 100f));
            return Observable.ReturnUnit();
        }
    }

    /// <summary>
    /// Looks up the neck node again so that lookedAtTargets points at this actor's current
    /// skeleton; Remove then Add replaces any old entry.
    /// </summary>
    public void ShowChara(ValdeNor.Scenario.CharaId charaId)
    {
        var actor = actors[charaId];

        // TargetObject を設定
        var lookedAt = actors[charaId].Skeleton.gameObject.transform.Find(lookedAtTargetNodeName);
        if (lookedAt)
        {
            if (lookedAtTargets.ContainsKey(charaId))
            {
                lookedAtTargets.Remove(charaId);
            }
            lookedAtTargets.Add(charaId, lookedAt);
        }

        // Undoes HideChara: reactivate the object if needed, move the head back, reset the spring
        // and switch head tracking back on.
        if (!actor.gameObject.activeSelf)
        {
            actor.gameObject.SetActive(true);
        }

        // 頭を元の位置に戻す
        ShowActor(actor);

        if (actor.Spring != null)
        {
            actor.Spring.Reset(10);
        }
        actor.HeadLook.gameObject.GetComponent<HeadLookController>().effect = 1f;
    }

    /// <summary>
    /// Head tracking is switched off before the head is moved away; the actor stays in every map,
    /// so ShowChara can bring it back.
    /// </summary>
    public void HideChara(ValdeNor.Scenario.CharaId charaId)
    {
        var actor = actors[charaId];
        actor.HeadLook.gameObject.GetComponent<HeadLookController>().effect = 0f;
        HideActor(actor);
    }

    /// <summary>
    /// Gives clip the requested weight and caps every other clip that already has weight at 1 -
    /// weight, so the old pose fades as weight rises. Example with weight 0.3: an old clip at 1.0
    /// becomes 0.7, one at 0.5 stays at 0.5, and clips at 0 are skipped.
    /// </summary>
    void BlendPose(ValdeNor.Scenario.CharaId charaId, string clip, float weight)
    {
        var ani = actors[charaId].Pose.Animation;
        foreach (var animationClip in AnimationClips)
        {
            float weightTemp = 0f;
            if (animationClip.name == clip)
            {
                weightTemp = weight;
            }
            else
            {
                var blendingClip = ani.GetState(animationClip.name);
                if (Mathf.Approximately(blendingClip.weight, 0f))
                {
                    continue;
                }
                weightTemp = Mathf.Min(1f - weight, blendingClip.weight);
            }
            ani.Blend(animationClip.name, weightTemp, 0);
        }
    }

    /// <summary>
    /// With no delay and no duration, the blend is applied during the call and charaStates is not
    /// touched, so callers such as SetChara record poseName themselves. Otherwise nothing happens
    /// until the result is subscribed: after the delay, the state is updated and a tween drives the
    /// weight from 0 to 1 over duration through BlendPose.
    /// </summary>
    public IObservable<Unit> PoseChara(ValdeNor.Scenario.CharaId charaId, string clip, float duration, float delay, Ease ease = Ease.InOutCubic, bool killTweenWhenDispose = false)
    {
        if (Mathf.Approximately(delay, 0f) && Mathf.Approximately(duration, 0f))
        {
            BlendPose(charaId, clip, 1f);
            if (actors[charaId].Spring != null)
            {
                actors[charaId].Spring.Reset(10);
            }
            return Observable.ReturnUnit();
        }

        // Observable.Return(0L) emits at once, so a zero delay skips the timer but keeps the same
        // chain shape.
        var wait = Mathf.Approximately(delay, 0f) ? Observable.Return(0L) : Observable.Timer(TimeSpan.FromSeconds(delay));
        return wait
            .ContinueWith(_ =>
            {
                charaStates[charaId].poseName = clip;
                charaStates[charaId].poseDuration = duration;
                var weightTemp = 0f;
                // weightTemp is captured by both the getter and the setter, so each call's tween
                // starts from 0 regardless of the clip's current weight.
                return DOTween.To(() => weightTemp, x => {
                    weightTemp = x;
                    BlendPose(charaId, clip, weightTemp);
                }, 1f, duration).SetEase(ease).AsObservable(killTweenWhenDispose);
            })
            .Do(_ => { }, () => {
                // The spring is reset on completion only when duration was zero, meaning the pose
                // snapped in after a delay.
                if (Mathf.Approximately(duration, 0f) && actors[charaId].Spring != null)
                {
                    actors[charaId].Spring.Reset(10);
                }
            });
    }

    /// <summary>
    /// faceId and faceDuration are stored at call time, before the delay, while the face itself
    /// changes only after the returned observable is subscribed and the wait emits.
    /// </summary>
    public IObservable<Unit> ChangeFace(ValdeNor.Scenario.CharaId charaId, int faceId, float duration, float delay)
    {
        charaStates[charaId].faceId = faceId;
        charaStates[charaId].faceDuration = duration;

        var wait = Mathf.Approximately(delay, 0f) ? Observable.Return(0L) : Observable.Timer(TimeSpan.FromSeconds(delay));
        return wait.Do(_ => {
            var go = actors[charaId];
            // Blinking is stopped and the preset applied, then lip sync is set to the mouth index
            // that GetMouthMaxWeightIndex returns for the new preset.
            go.Blink.StopBlink();
            go.Facial.SetPreset(faceId, duration);
            var maxMouth = go.Facial.GetMouthMaxWeightIndex();
            go.LipSync.ChangeAaViseme(maxMouth);
        }).AsUnitObservable();
    }

    /// <summary>
    /// Changes only the mouth, with no delay and no state record, so GetCharaState does not reflect
    /// this change.
    /// </summary>
    public void ChangeMouth(ValdeNor.Scenario.CharaId charaId, int faceId, float duration)
    {
        var go = actors[charaId];
        go.Facial.SetPresetMouth(faceId, duration);
    }

    /// <summary>
    /// rotateY is stored at call time, and the tween to rotationY + 180 starts after the delay once
    /// the result is subscribed. A zero duration resets the spring on completion.
    /// </summary>
    public IObservable<Unit> RotateChara(ValdeNor.Scenario.CharaId charaId, float rotationY, float duration, float delay, bool killTweenWhenDispose = false)
    {
        charaStates[charaId].rotateY = rotationY;
        var wait = Mathf.Approximately(delay, 0f) ? Observable.Return(0L) : Observable.Timer(TimeSpan.FromSeconds(delay));
        return wait.ContinueWith(_ =>
        {
            return actors[charaId].gameObject.transform.DORotate(
                new Vector3(0, rotationY + 180f, 0), duration)
                .AsObservable(killTweenWhenDispose);
        }).Do(_ => { }, () => {
            if (Mathf.Approximately(duration, 0f) && actors[charaId].Spring != null)
            {
                actors[charaId].Spring.Reset(10);
            }
        });
    }

    /// <summary>
    /// True only for values 1 through 99.
    /// </summary>
    bool IsTargetChara(ValdeNor.Scenario.LookAtTarget target)
    {
        // enum Scenario.LookAtTarget で定義した値の範囲を調べる
        return 0 < (int)target && (int)target < 100;
    }

    /// <summary>
    /// Maps target to a transform: the camera, one of the nine direction children of this
    /// character's LookAtTarget, or otherwise another character's neck, found by casting target to
    /// CharaId. None leaves the current gaze unchanged. The state is written at call time when
    /// updateState is true, and the gaze changes only after the delay on subscription.
    /// </summary>
    public IObservable<Unit> LookAt(ValdeNor.Scenario.CharaId charaId, ValdeNor.Scenario.LookAtTarget target, float responsiveness, float delay, bool eyeOnly, bool updateState = true)
    {
        if (updateState)
        {
            charaStates[charaId].lookAtTarget = target;
        }

        var wait = Mathf.Approximately(delay, 0f) ? Observable.Return(0L) : Observable.Timer(TimeSpan.FromSeconds(delay));
        return wait.Do(_ =>
        {
            if (target != ValdeNor.Scenario.LookAtTarget.None)
            {
                Transform lookAt;
                switch (target)
                {
                    case ValdeNor.Scenario.LookAtTarget.Camera: lookAt = camera3d.transform; break;
                    case ValdeNor.Scenario.LookAtTarget.Up: lookAt = lookAtTargets[charaId].GetChild((int)Direction.Up); break;
                    case ValdeNor.Scenario.LookAtTarget.Down: lookAt = lookAtTargets[charaId].GetChild((int)Direction.Down); break;
                    case ValdeNor.Scenario.LookAtTarget.Left: lookAt = lookAtTargets[charaId].GetChild((int)Direction.Left); break;
                    case ValdeNor.Scenario.LookAtTarget.Right: lookAt = lookAtTargets[charaId].GetChild((int)Direction.Right); break;
                    case ValdeNor.Scenario.LookAtTarget.UpLeft: lookAt = lookAtTargets[charaId].GetChild((int)Direction.UpLeft); break;
                    case ValdeNor.Scenario.LookAtTarget.UpRight: lookAt = lookAtTargets[charaId].GetChild((int)Direction.UpRight); break;
                    case ValdeNor.Scenario.LookAtTarget.DownLeft: lookAt = lookAtTargets[charaId].GetChild((int)Direction.DownLeft); break;
                    case ValdeNor.Scenario.LookAtTarget.DownRight: lookAt = lookAtTargets[charaId].GetChild((int)Direction.DownRight); break;
                    case ValdeNor.Scenario.LookAtTarget.Front: lookAt = lookAtTargets[charaId].GetChild((int)Direction.Front); break;
                    // Throws KeyNotFoundException when that character was never built or has no
                    // neck node.
                    default: lookAt = lookedAtTargets[(ValdeNor.Scenario.CharaId)target].gameObject.transform; break;
                }

                // 視線先設定
                var headLook = this.actors[charaId].HeadLook;
                headLook.LockOn = false;
                headLook.LookTarget = lookAt;
                headLook.EyeOnly = eyeOnly;
                headLook.SetResponsiveness(responsiveness);

                // Waits for the first frame on which LockOn reads true again, then completes; at
                // responsiveness 100 the spring is reset at that point. This subscription is not
                // part of the returned observable, so disposing the result does not cancel it.
                this.ObserveEveryValueChanged(__ => headLook.LockOn)
                    .Where(lockon => lockon)
                    .Take(1)
                    .Subscribe(___ => {}, () => {
                        if (Mathf.Approximately(responsiveness, 100f) && actors[charaId].Spring != null)
                        {
                            actors[charaId].Spring.Reset(10);
                        }
                    });
            }
        }).AsUnitObservable();
    }

    /// <summary>
    /// Starts from FilterCancel so that a previous filter's vignette or grain is switched off. Each
    /// settings block is read, edited and assigned back to the profile.
    /// </summary>
    public void FilterSepia()
    {
        if (postprocess == null)
        {
            return;
        }

        FilterCancel();

        // Bloom
        var bloom = postprocess.profile.bloom.settings;
        bloom.bloom.intensity = 0.3f;
        bloom.bloom.threshold = 0.9f;
        bloom.bloom.softKnee = 1f;
        bloom.bloom.radius = 3f;
        postprocess.profile.bloom.settings = bloom;

        // ColorGrading
        var colorGrading = postprocess.profile.colorGrading.settings;
        colorGrading.basic.postExposure = 0.0f;
        colorGrading.basic.temperature = 40f;
        colorGrading.basic.tint = 2.5f;
        colorGrading.basic.hueShift = -2f;
        colorGrading.basic.saturation = 0.5f;
        colorGrading.basic.contrast = 1.1f;
        postprocess.profile.colorGrading.settings = colorGrading;

        // Vignette
        postprocess.profile.vignette.enabled = true;
        var vignette = postprocess.profile.vignette.settings;
        vignette.mode = VignetteModel.Mode.Classic;
        vignette.color = new Color(0f, 0f, 0f);
        vignette.center = new Vector2(0.5f, 0.5f);
        vignette.intensity = 0.48f;
        vignette.smoothness = 0.32f;
        vignette.roundness = 1f;
        vignette.rounded = false;
        postprocess.profile.vignette.settings = vignette;
    }

    /// <summary>
    /// Same scheme as FilterSepia, but it enables grain instead of vignette.
    /// </summary>
    public void FilterMonitor()
    {
        if (postprocess == null)
        {
            return;
        }

        FilterCancel();

        // Bloom
        var bloom = postprocess.profile.bloom.settings;
        bloom.bloom.intensity = 0.4f;
        bloom.bloom.threshold = 0.9f;
        bloom.bloom.softKnee = 1f;
        bloom.bloom.radius = 3f;
        postprocess.profile.bloom.settings = bloom;

        // ColorGrading
        var colorGrading = postprocess.profile.colorGrading.settings;
        colorGrading.basic.postExposure = 0.0f;
        colorGrading.basic.temperature = -5f;
        colorGrading.basic.tint = 0f;
        colorGrading.basic.hueShift = 0f;
        colorGrading.basic.saturation = 0.8f;
        colorGrading.basic.contrast = 1.0f;
        postprocess.profile.colorGrading.settings = colorGrading;

        // Grain
        postprocess.profile.grain.enabled = true;
        var grain = postprocess.profile.grain.settings;
        grain.intensity = 0.7f;
        grain.luminanceContribution = 0.45f;
        grain.size = 0.9f;
        grain.colored = false;
        postprocess.profile.grain.settings = grain;
    }

    /// <summary>
    /// Restores the bloom and color grading captured in SetPostprocessProfile and turns vignette
    /// and grain off, which undoes what either filter enables.
    /// </summary>
    public void FilterCancel()
    {
        if (postprocess == null)
        {
            return;
        }

        // キャンセル
        postprocess.profile.bloom.settings = bloomDefaultSettings;
        postprocess.profile.colorGrading.settings = colorGradingDefaultSettings;
        postprocess.profile.vignette.enabled = false;
        postprocess.profile.grain.enabled = false;
    }

    /// <summary>
    /// Shakes charaRoot, the parent of the actors, rather than the camera. The strength is 0.02 per
    /// unit of magnitude, so a magnitude of 5 gives 0.1. Without charaRoot it emits at once and
    /// does nothing.
    /// </summary>
    public IObservable<Unit> ShakeCamera(int magnitude, float duration)
    {
        return charaRoot == null ? Observable.ReturnUnit() : charaRoot.transform.DOShakePosition(
                        duration,
                        0.02f * magnitude,
                        30,
                        45f,
                        false, true).AsObservable();
    }

    /// <summary>
    /// Destroys every built actor and restores the filter defaults on the profile.
    /// </summary>
    void OnDestroy()
    {
        foreach (var charaId in actors.Keys)
        {
            Destroy(actors[charaId].gameObject);
        }
        FilterCancel();
    }
}
