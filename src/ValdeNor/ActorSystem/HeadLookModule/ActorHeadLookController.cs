/*
 * Sets up and drives head and eye look-at for an actor. Create and CreateAsync add or reuse the
 * component and load a shared context plus a per-character param asset, synchronously from
 * Resources or through AssetLoader. SetupHeadLook then configures a HeadLookController from the
 * context's bones and segments, and SetupEyeTracking builds one Eye per eye segment. Each
 * LateUpdate, every eye's direction is taken from manual input, from the joint's deflection from
 * its setup pose, or as zero, then clamped to the param ranges and written as texture offsets on
 * the eye material. The public properties mostly forward to the HeadLookController, so they
 * require setup to have run.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using VELBEVEX.AssetBundle;

namespace ValdeNor.ActorSystem.HeadLookModule
{
    public class ActorHeadLookController : MonoBehaviour
    {
        [SerializeField]
        private ActorHeadLookControllerContext context = null;
        [SerializeField]
        private ActorHeadLookControllerParam param = null;
        [SerializeField]
        private HeadLookController headlook = null;
        /// <summary>
        /// When true, eye directions come from manualDir instead of the head-look pose, and
        /// LookTarget will not enable the head look.
        /// </summary>
        private bool manualControl = false;
        private Transform lookTarget;
        [SerializeField]
        private Eye[] eyes = null;

        const string kContextDir = "Actor/Settings/";
        const string kContextResourcePath = kContextDir + nameof(ActorHeadLookControllerContext);
        /// <summary>
        /// Character ids are zero-padded to three digits, e.g. charaId 7 gives
        /// "Actor/Settings/ActorHeadLookControllerParam007".
        /// </summary>
        static string GetParamResourcePath(int charaId) => kContextDir + nameof(ActorHeadLookControllerParam) + $"{charaId:D3}";

        [System.Serializable]
        private class Eye : IHeadLookEye
        {
            [SerializeField]
            public Renderer renderer = null;
            [SerializeField]
            private Transform baseTrans = null;

            public Transform joint;

            private Vector3 forward;

            public Vector3 originAxis;

            public Vector2 manualDir;
            public Vector2 Direction { get => manualDir; set => manualDir = value; }

            public Material material;

            public void Setup(ActorSkeleton skeleton, ActorRenderers renderers, ref ActorHeadLookControllerContext.EyeSegment context)
            {
                // A missing bone logs an error and returns early, leaving joint, material and
                // originAxis unset for this eye.
                if (!skeleton.TryGetValue(context.baseBoneName, out baseTrans))
                {
                    Debug.LogErrorFormat("Bone[{0}] not found.", context.baseBoneName);
                    return;
                }

                if (!skeleton.TryGetValue(context.jointBoneName, out joint))
                {
                    Debug.LogErrorFormat("Bone[{0}] not found.", context.jointBoneName);
                    return;
                }

                var materialName = context.materialName;
                // The material is matched by name suffix against the actor's renderers.
                material = renderers.Find(i => i.name.EndsWith(materialName));

                forward = context.forward;

                // Captures the rest direction at setup; GetDir subtracts it so an unrotated eye
                // yields a zero offset.
                originAxis = lookAtAxis;
            }

            /// <summary>
            /// Converts the world-space gaze into the base bone's local space, so head movement
            /// alone does not read as eye movement.
            /// </summary>
            public Vector3 lookAtAxis => baseTrans.InverseTransformVector(direction);

            /// <summary>
            /// Rotates the configured local forward into world space using the joint's current
            /// rotation.
            /// </summary>
            public Vector3 direction => (joint.rotation * forward).normalized;
        }


        /// <summary>
        /// アバター設定IDを指定して作成する
        /// パスの関係上、charaIdを直接指定できる
        /// </summary>
        public static ActorHeadLookController Create(GameObject owner, ActorSkeleton skeleton, ActorRenderers renderers, int charaId, bool eyeOnly = false, Vector3? lookAtTargetOffset = null)
        {
            var headLookController = owner.GetComponent<ActorHeadLookController>();
            if (headLookController == null)
            {
                headLookController = owner.AddComponent<ActorHeadLookController>();
            }
            headLookController.Setup(skeleton, renderers, charaId, eyeOnly, lookAtTargetOffset);
            return headLookController;
        }

        /// <summary>
        /// アバター設定IDを指定して作成する
        /// パスの関係上、charaIdを直接指定できる
        /// </summary>
        public static IObservable<ActorHeadLookController> CreateAsync(GameObject owner, ActorSkeleton skeleton, ActorRenderers renderers, int charaId, bool eyeOnly = false, Vector3? lookAtTargetOffset = null)
        {
            // A ReplaySubject lets callers that subscribe after setup has finished still receive
            // the controller; no error is forwarded if the loads fail.
            var ret = new ReplaySubject<ActorHeadLookController>();
            var This = owner.GetComponent<ActorHeadLookController>();
            if (This == null)
            {
                This = owner.AddComponent<ActorHeadLookController>();
            }

            This.SetupAsync(skeleton, renderers, charaId, eyeOnly, lookAtTargetOffset)
            .Subscribe(_ =>
            {
                ret.OnNext(This);
                ret.OnCompleted();
            });
            return ret;
        }

        private void Setup(ActorSkeleton skeleton, ActorRenderers renderers, int charaId, bool eyeOnly = false, Vector3? lookAtTargetOffset = null)
        {
            //アバター設定IDを指定して作成する
            //パスの関係上、charaIdを直接指定できる

            if (context == null)
            {
                // Assets are loaded only when the serialized fields are empty, so references
                // assigned in the Inspector take precedence.
                context = Resources.Load<ActorHeadLookControllerContext>(kContextResourcePath);
            }
            if (param == null)
            {
                param = Resources.Load<ActorHeadLookControllerParam>(GetParamResourcePath(charaId));
            }
            SetupHeadLook(skeleton, eyeOnly, lookAtTargetOffset == null ? Vector3.zero : lookAtTargetOffset.Value);
            SetupEyeTracking(skeleton, renderers);
        }

        //アバター設定IDを指定して作成する
        //パスの関係上、charaIdを直接指定できる
        private IObservable<Unit> SetupAsync(ActorSkeleton skeleton, ActorRenderers renderers, int charaId, bool eyeOnly = false, Vector3? lookAtTargetOffset = null)
        {
            var subject = new ReplaySubject<Unit>();

            // Observable.Return stands in for an asset that is already assigned, so Zip below
            // always gets one value from each side.
            var loadContextObs = context == null
                ? AssetLoader
                    .LoadAsObservable<ActorHeadLookControllerContext>(kContextResourcePath, true)
                : Observable.Return(context);
            var loadParam = param == null
                ? AssetLoader
                    .LoadAsObservable<ActorHeadLookControllerParam>(GetParamResourcePath(charaId), true)
                : Observable.Return(param);

            // Zip fires once both assets are available, and setup runs in the same order as the
            // synchronous path.
            loadContextObs.Zip(loadParam, (c, p) => new { Context = c, Param = p })
            .Subscribe(src =>
            {
                context = src.Context;
                param = src.Param;
                SetupHeadLook(skeleton, eyeOnly, lookAtTargetOffset == null ? Vector3.zero : lookAtTargetOffset.Value);
                SetupEyeTracking(skeleton, renderers);

                subject.OnNext(Unit.Default);
                subject.OnCompleted();
            });

            return subject;
        }

        /// <summary>
        /// Setupによるセットアップが完了しているかどうか
        /// </summary>
        public bool IsSetup => eyes != null && eyes.Length > 0;

        private void OnEnable()
        {
            if (headlook)
            {
                headlook.enabled = true;
            }
        }

        private void OnDisable()
        {
            if (headlook)
            {
                headlook.enabled = false;
            }
        }

        /// <summary>
        /// Runs after Update and animation each frame; it skips work until SetupEyeTracking has
        /// created the eyes array.
        /// </summary>
        private void LateUpdate()
        {
            if (eyes == null)
            {
                return;
            }
            for (int i = 0; i < eyes.Length; i++)
            {
                UpdateEyeMaterial(eyes[i]);
            }
        }

        private void SetupHeadLook(ActorSkeleton skeleton, bool eyeOnly, Vector3 targetOffset)
        {
            // Adds a HeadLookController on first setup; later setups reuse it.
            if (headlook == null)
            {
                headlook = gameObject.AddComponent<HeadLookController>();
            }
            headlook.targetOffset = targetOffset;
            // TryGetValue writes the root bone straight into the HeadLookController; on failure
            // the segments and look target are not set by this call.
            if (!skeleton.TryGetValue(context.rootBoneName, out headlook.rootNode))
            {
                Debug.LogErrorFormat("bone[\"{0}\"] not found", context.rootBoneName);
                return;
            }
            // With eyeOnly true only segments flagged eyeOnly are kept, otherwise all are kept;
            // segments whose bones are missing are dropped.
            headlook.segments = context.segments
            .Where(i => !eyeOnly || i.eyeOnly == eyeOnly)
            .Select(i => CreateSegment(i, skeleton, i.eyeOnly))
            .Where(i => i != null)
            .ToArray();
            headlook.nonAffectedJoints = context.noAffects
            .Select(i => CreateNonAffectedJoint(skeleton, i.boneName, i.effect))
            .Where(i => i != null)
            .ToArray();
            headlook.overrideAnimation = true;
            headlook.lookObj = lookTarget;
        }

        public Transform LookTarget
        {
            get => lookTarget;
            set
            {
                // The HeadLookController is enabled only when the new target is non-null and
                // manual control is off.
                if (lookTarget != value)
                {
                    lookTarget = value;
                    if (headlook && headlook.lookObj != lookTarget)
                    {
                        headlook.lookObj = lookTarget;
                        headlook.enabled = lookTarget && !manualControl;
                    }
                }
            }
        }

        private static HeadLookController.BendingSegment CreateSegment(ActorHeadLookControllerContext.Segment segmentContext, ActorSkeleton skeleton, bool isEye)
        {
            if (!skeleton.TryGetValue(segmentContext.firstBoneName, out var firstTransform))
            {
                Debug.LogWarningFormat("Bone[{0}] not found.", segmentContext.firstBoneName);
                return null;
            }

            if (!skeleton.TryGetValue(segmentContext.lastBoneName, out var lastTransform))
            {
                Debug.LogWarningFormat("Bone[{0}] not found.", segmentContext.lastBoneName);
                return null;
            }

            return new HeadLookController.BendingSegment
            {
                firstTransform = firstTransform,
                lastTransform = lastTransform,
                thresholdAngleDifference = segmentContext.thresholdAngleDifference,
                bendingMultiplier = segmentContext.bendingMultiplier,
                maxAngleDifference = segmentContext.maxAngleDifference,
                maxBendingAngle = segmentContext.maxBendingAngle,
                responsiveness = segmentContext.responsiveness,
                isEye = isEye,
            };
        }

        private static HeadLookController.NonAffectedJoints CreateNonAffectedJoint(ActorSkeleton skeleton, string boneName, float effect)
        {
            if (!skeleton.TryGetValue(boneName, out var joint))
            {
                Debug.LogErrorFormat("Bone[{0}] not found.", boneName);
                return null;
            }

            return new HeadLookController.NonAffectedJoints
            {
                joint = joint,
                effect = effect,
            };
        }

        public float Weight { get => headlook.effect; set => headlook.effect = value; }
        /// <summary>
        /// Derived from the segment count alone: exactly two active segments reads as eye-only.
        /// </summary>
        public bool IsEyeOnly => (headlook.segments != null && headlook.segments.Length == 2);

        public bool LockOn { get => headlook.LockOn; set => headlook.LockOn = value; }

        public bool EyeOnly { set => headlook.EyeOnly = value; }

        /// <summary>
        /// 視線（か顔）の追従速度。大きいほど追従の追いつくスピードが速い
        /// </summary>
        public void SetResponsiveness(float responsiveness)
        {
            headlook.SetResponsiveness(responsiveness);
        }

        private void SetupEyeTracking(ActorSkeleton skeleton, ActorRenderers renderers)
        {
            // The array length follows the context's eyeSegments, which default to two; the
            // eye-direction state methods index eyes 0 and 1.
            eyes = new Eye[context.eyeSegments.Length];
            for (int i = 0; i < context.eyeSegments.Length; i++)
            {
                eyes[i] = new Eye();
                eyes[i].Setup(skeleton, renderers, ref context.eyeSegments[i]);
            }
        }

        private void UpdateEyeMaterial(Eye eye)
        {
            if (param == null)
            {
                return;
            }

            var eyeDir = GetDir(ref eye);

            // x is clamped to the vertical bounds and y to the horizontal ones; with the default
            // params a raw x of 0.05 becomes 0.02.
            eyeDir.x = Mathf.Clamp(eyeDir.x, param.rangeTop, param.rangeBottom);
            eyeDir.y = Mathf.Clamp(eyeDir.y, param.rangeRight, param.rangeLeft);

            // Writing the clamped value back means manual directions are clamped too, and
            // switching to manual control keeps the last automatic direction.
            eye.manualDir = eyeDir;

            // Components are swapped into UV order: horizontal y drives the U offset. With y 0.04,
            // x 0.02 and both multipliers 0.05 this gives (0.002, 0.001), which is then scaled per
            // texture.
            var offset = new Vector2(eyeDir.y * param.multiplierX, eyeDir.x * param.multiplierY);
            foreach (var eyeTexture in param.eyeTextures)
            {
                eye.material.SetTextureOffset(eyeTexture.textureName, offset * eyeTexture.offsetScale);
            }
        }

        private Vector2 GetDir(ref Eye eye)
        {
            if (manualControl)
            {
                return eye.manualDir;
            }
            else if (headlook.enabled)
            {
                // The Vector3 difference converts implicitly to Vector2, so the z component is
                // dropped.
                return eye.lookAtAxis - eye.originAxis;
            }
            else
            {
                return Vector2.zero;
            }
        }

        public bool ManualControl { get => manualControl; set => manualControl = value; }

        public IHeadLookEye GetEye(int index) => eyes[index];

        /// <summary>
        /// x holds the horizontal bound rangeRight, which UpdateEyeMaterial applies to the
        /// direction's y component; the Vector2 widens to a Vector3 with z 0.
        /// </summary>
        public Vector3 GetEyeRangeMin() => param
            ? new Vector2(param.rangeRight, param.rangeTop)
            : Vector2.zero;

        public Vector2 GetEyeRangeMax() => param
            ? new Vector2(param.rangeLeft, param.rangeBottom)
            : Vector2.zero;

        //EyeDirectionStateはあるものの、用途が不明なため無理やり分けてメンバを絞ったデータ構造とした
        public void SetEyeDirectionState(EyeDirectionState state)
        {
            // Directions are applied only in manual mode and are clamped by the next LateUpdate;
            // eyes 0 and 1 are the left and right eyes.
            manualControl = state.manual;
            if (manualControl)
            {
                eyes[0].Direction = state.eyeL;
                eyes[1].Direction = state.eyeR;
            }
        }

        public EyeDirectionState GetEyeDirectionState()
        {
            var state = new EyeDirectionState
            {
                manual = manualControl,
                eyeL = eyes[0].Direction,
                eyeR = eyes[1].Direction,
            };
            return state;
        }
    }
}
