/*
 * Drives a FinalIK CCDIK chain that hangs off one skeleton bone. Create finds or adds the
 * component on the bone named by the context. Init then builds the solver chain from the context's
 * bone names and leaves the solver off. Assigning Target enables the component. OnEnable then
 * creates a hidden control point, makes it the solver target and turns CCDIK on. Each LateUpdate
 * moves the control point along the line from the animated terminal bone to the target, by Weight.
 * Disabling the component removes the control point and stops the solver.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace ValdeNor.ActorSystem.IKModule
{
    /// <summary>
    /// アクターのIK用部分クラス
    /// </summary>
    public class ActorIKPart : MonoBehaviour
    {
        /// IKのID
        [SerializeField] private ActorIKID ikID = default;

        /// CCDIK
        [SerializeField] private CCDIK ccdIK = default;

        /// IKの目標地点
        private Transform controlPoint;
        /// IKのターゲット
        private Transform target;
        /// ウエイト
        private float weight;
        /// <summary>
        /// Holds the world position of the terminal bone as read in the latest LateUpdate. It is
        /// the weight-0 end of the lerp and is exposed through From.
        /// </summary>
        private Vector3 animateNativePosition;

        private string actorName = string.Empty;
        /// <summary>
        /// Gives control point names of the form "_ik_{actorName}_target_{IKID}".
        /// </summary>
        private const string ikTargetFormat = "_ik_{0}_target_{1}";

        /// <summary>
        /// 生成メソッド
        /// </summary>
        public static ActorIKPart Create(ref CCDIKContext context, ActorSkeleton skeleton)
        {
            // Create returns null when the skeleton has no bone with context.name, so callers must
            // check the result.
            var bone = skeleton[context.name];
            if (bone == null)
            {
                return null;
            }

            // An existing part on the bone is reused rather than stacked. Init still runs again
            // and rebuilds the chain from the new context.
            var result = bone.gameObject.GetComponent<ActorIKPart>();

            if (!result)
            {
                result = bone.gameObject.AddComponent<ActorIKPart>();
            }

            result.Init(bone, ref context, skeleton);

            return result;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init(Transform attach, ref CCDIKContext context, ActorSkeleton skeleton)
        {
            // actorName comes from the skeleton's parent object, so the skeleton must have a
            // parent transform.
            actorName = skeleton.transform.parent.gameObject.name;
            ikID = context.part;
            ccdIK = attach.gameObject.GetComponent<CCDIK>();

            if (!ccdIK)
            {
                ccdIK = attach.gameObject.AddComponent<CCDIK>();
            }

            // Each name in context.boneNames is looked up through the skeleton indexer, in order,
            // and the last one becomes TerminalBone. The skeleton's own transform is the chain
            // root.
            ccdIK.solver.SetChain(
                System.Array.ConvertAll(
                    context.boneNames,
                    (i) => skeleton[i]),
                skeleton.transform);

            // The solver stays off until CreateControlPoint gives it a target.
            ccdIK.enabled = false;

            weight = 1.0f;
        }

        /// <summary>
        /// Enabling without a target turns the component straight back off. The OnDisable that
        /// follows finds no control point and does nothing.
        /// </summary>
        private void OnEnable()
        {
            if (!target)
            {
                enabled = false;
                return;
            }

            CreateControlPoint();
        }

        private void OnDisable()
        {
            DestroyControlPoint();
        }

        private void OnDestroy()
        {
            if (ccdIK)
            {
                DestroyImmediate(ccdIK);
                ccdIK = null;
            }
        }

        /// <summary>
        /// Weight 0 keeps the control point on the animated bone and 1 puts it on the target. For
        /// example, with the bone at y=1, the target at y=3 and weight 0.5, the point ends up at
        /// y=2.
        /// </summary>
        private void LateUpdate()
        {
            if (!controlPoint)
            {
                return;
            }

            animateNativePosition = TerminalBone.position;
            controlPoint.position = Vector3.Lerp(animateNativePosition, target.position, weight);
        }

        /// <summary>
        /// IKのID
        /// </summary>
        public ActorIKID IKID => ikID;

        /// <summary>
        /// CCDIK参照プロパティ
        /// </summary>
        public CCDIK CCDIK => ccdIK;

        /// <summary>
        /// ボーンのインデックスアクセス
        /// </summary>
        public IKSolver.Bone this[int index] => ccdIK.solver.bones[index];

        /// <summary>
        /// ボーンの数
        /// </summary>
        public int Count => ccdIK.solver.bones.Length;

        /// <summary>
        /// ボーンの目標重みセッター
        /// </summary>
        public void SetIKWeights(float[] weights)
        {
            // A length mismatch only logs a warning, and the overlapping prefix is still applied.
            // With 4 bones and 3 weights, bones 0 to 2 change and bone 3 keeps its weight.
            if (ccdIK.solver.bones.Length != weights.Length)
            {
                Debug.LogWarning("weight length error");
            }

            var count = Mathf.Min(ccdIK.solver.bones.Length, weights.Length);

            for (var i = 0; i < count; ++i)
            {
                ccdIK.solver.bones[i].weight = weights[i];
            }
        }

        /// <summary>
        /// 最末端ボーン
        /// </summary>
        public Transform TerminalBone => ccdIK.solver.bones[ccdIK.solver.bones.Length - 1].transform;

        /// <summary>
        /// コントロールポイント生成
        /// </summary>
        private void CreateControlPoint()
        {
            if (controlPoint)
            {
                return;
            }

            // The control point is not parented to anything. DontSave keeps this temporary object
            // out of saved scenes.
            var pointObj = new GameObject(string.Format(ikTargetFormat, actorName, IKID.ToString()))
            {
                hideFlags = HideFlags.DontSave
            };

            controlPoint = pointObj.transform;

            // The solver target is set before the solver is enabled, so CCDIK never runs without a
            // target.
            ccdIK.solver.target = controlPoint;
            ccdIK.enabled = true;
        }

        /// <summary>
        /// コントロールポイント削除
        /// </summary>
        private void DestroyControlPoint()
        {
            if (!controlPoint)
            {
                return;
            }

            ccdIK.enabled = false;
            ccdIK.solver.target = null;
            DestroyImmediate(controlPoint.gameObject);

            controlPoint = null;
        }

        /// <summary>
        /// コントロールポイントの削除
        /// </summary>
        public void DestroyOnlyControlPoint()
        {
            // Removes the control point and stops the solver but leaves target and enabled
            // unchanged. LateUpdate then returns early until the component is disabled and enabled
            // again.
            if (!controlPoint)
            {
                return;
            }

            ccdIK.enabled = false;
            ccdIK.solver.target = null;
            DestroyImmediate(controlPoint.gameObject);

            controlPoint = null;
        }


        /// <summary>
        /// ターゲット設定
        /// </summary>
        public void SetTarget(Transform target, float[] weights = null)
        {
            // A null weights array keeps the current bone weights. Extra entries on either side
            // are ignored, with no warning.
            if (weights != null)
            {
                var count = Mathf.Min(weights.Length, ccdIK.solver.bones.Length);

                for (var i = 0; i < count; ++i)
                {
                    ccdIK.solver.bones[i].weight = weights[i];
                }
            }

            Target = target;
        }

        /// <summary>
        /// ターゲット位置です
        /// </summary>
        public Transform Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
                // A non-null Transform counts as true, so assigning a target enables the component
                // and OnEnable creates the control point. Assigning null disables it, and
                // OnDisable destroys the point.
                enabled = target;
            }
        }

        /// <summary>
        /// 重みです
        /// </summary>
        public float Weight
        {
            get
            {
                return weight;
            }
            set
            {
                // The value is clamped to 0..1. While a control point exists it is moved at once,
                // using the native position sampled in the last LateUpdate.
                weight = Mathf.Clamp01(value);

                if (controlPoint)
                {
                    controlPoint.position = Vector3.Lerp(animateNativePosition, target.position, weight);
                }
            }
        }

        /// <summary>
        /// コントローラ位置
        /// </summary>
        public Vector3 From => animateNativePosition;

        /// <summary>
        /// ターゲット位置
        /// </summary>
        public Vector3 To => target ? target.position : Vector3.zero;
    }
}
