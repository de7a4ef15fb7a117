/*
 * Corrects an actor's position under scaling and handles crouching. Init registers extra bones,
 * picks the scale root and its child, and makes the Animator animate even when the actor is not
 * rendered. Each LateUpdate divides the child's local position by the root's scale: fully for x
 * and z, and for y by verticalCorrectionRate. While crouching, it also pins both feet through
 * ground IK targets and lowers the child toward a target height. The SetCrouch overloads create
 * those foot targets, and ClearCrouch removes them.
 */
using System;
using ValdeNor.ActorSystem.DanceModule;
using ValdeNor.ActorSystem.IKModule;
using UnityEngine;

namespace ValdeNor.ActorSystem.InteractModule
{
    /// <summary>
    /// アクターのインタラクト向けクラス
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ActorInteractController : MonoBehaviour
    {
        /// <summary>
        /// アニメータ
        /// </summary>
        [SerializeField]
        private Animator animator = default;

        /// <summary>
        /// 全体のスケール
        /// </summary>
        [SerializeField]
        private Transform scaleRoot = default;

        /// <summary>
        /// スケールルートの子供
        /// </summary>
        [SerializeField]
        private Transform scaleChild = default;

        /// <summary>
        /// IKコントローラー
        /// </summary>
        [SerializeField]
        private ActorIKController ikController = default;

        /// <summary>
        /// 縦補正割合
        /// </summary>
        [SerializeField, Range(0.0F, 1.0F)]
        private float verticalCorrectionRate = 0.0F;

        /// <summary>
        /// 屈伸介入中であるか
        /// </summary>
        private bool isCrouching = false;

        /// <summary>
        /// 屈伸幅
        /// </summary>
        [SerializeField, Range(0.0F, 1.0F)]
        private float crouchRate = 1.0F;

        /// <summary>
        /// 屈伸目標
        /// </summary>
        private Transform crouchTargetPoint;

        /// <summary>
        /// 屈伸のためのポジション補正
        /// </summary>
        private Transform crouchMyselfPoint;

        /// <summary>
        /// 足底の情報
        /// </summary>
        private struct GroundInfo
        {
            /// <summary>
            /// Selects the IK part in ikController that this foot entry drives.
            /// </summary>
            public ActorIKID ikID;
            /// <summary>
            /// Hidden object created by CreateGroundIKTarget and parented to this actor. It is
            /// given to the IK part as its target.
            /// </summary>
            public Transform target;
            /// <summary>
            /// Foot chain terminal bone whose world position is copied into target on every crouch
            /// frame.
            /// </summary>
            public Transform src;
        }

        /// <summary>
        /// 足底の左右情報
        /// </summary>
        private GroundInfo groundL = new GroundInfo
        {
            ikID = ActorIKID.GroundL,
        };

        private GroundInfo groundR = new GroundInfo
        {
            ikID = ActorIKID.GroundR,
        };

        /// <summary>
        /// ダンスコントローラ
        /// </summary>
        private ActorDanceController danceController = null;

        /// <summary>
        /// 高さの倍率取得
        /// </summary>
        public float SizeRate => scaleRoot.localScale.y;

        /// <summary>
        /// 生成メソッド
        /// </summary>
        public static ActorInteractController Create(
            GameObject owner,
            ActorSkeleton skeleton,
            ActorInteractContext context,
            ActorIKController ikController,
            int charaID)
        {
            // A new component is added on every call, so calling Create twice on one owner leaves
            // two controllers.
            var controller = owner.AddComponent<ActorInteractController>();
            controller.Init(skeleton, context, ikController, charaID);

            return controller;
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        private void Init(ActorSkeleton skeleton, ActorInteractContext context, ActorIKController ikController, int charaID)
        {
            skeleton.AddBone(context.bones);
            animator = skeleton.Animator;
            scaleRoot = skeleton[context.scaleRootBoneName];
            scaleChild = skeleton[context.scaleRootChildName];

            this.ikController = ikController;

            // AlwaysAnimate keeps the pose updating while the actor is off screen, and the
            // LateUpdate correction reads that pose.
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }

        private void OnDisable()
        {
            InitCorrect();
        }

        private void LateUpdate()
        {
            CorrectPosition();

            if (isCrouching)
            {
                UpdateGroundPoint();
                UpdateCrouch();
            }
        }

        /// <summary>
        /// ポジションに対して補正し続ける
        /// </summary>
        private void CorrectPosition()
        {
            // Correction is skipped while the animator is off. It is also skipped when a dance
            // controller is present but has no clip.
            if (!animator.enabled)
            {
                return;
            }

            // The lookup result is kept once found. While no dance controller exists, GetComponent
            // runs again every frame.
            if (danceController == null)
            {
                danceController = GetComponent<ActorDanceController>();
            }

            if (danceController != null && danceController.Clip == null)
            {
                return;
            }

            // Worked example with root scale (2,2,2) and child local (1,0.5,1): x and z become
            // 0.5, and y stays 0.5 at rate 0 or becomes 0.25 at rate 1.
            var scale = scaleRoot.localScale;
            var childLocalSize = scaleChild.localPosition;

            CorrectHorizontalPosition(ref childLocalSize, scale);
            CorrectVerticalPosition(ref childLocalSize, scale);

            scaleChild.localPosition = childLocalSize;
        }

        /// <summary>
        /// 水平方向の補正
        /// </summary>
        private void CorrectHorizontalPosition(ref Vector3 localPosition, Vector3 scale)
        {
            // A zero scale component makes these divisions produce infinite or NaN positions.
            localPosition.x /= scale.x;
            localPosition.z /= scale.z;
        }

        /// <summary>
        /// 垂直方向の補正
        /// </summary>
        private void CorrectVerticalPosition(ref Vector3 localPosition, Vector3 scale)
        {
            // The divisor blends from 1 toward scale.y. With scale.y 2 and rate 0.5 the divisor is
            // 1.5, so y 0.6 becomes 0.4.
            localPosition.y /= Mathf.Lerp(1.0F, scale.y, verticalCorrectionRate);
        }

        /// <summary>
        /// 垂直方向の補正プロパティです
        /// </summary>
        public float VerticalCorrectionRate
        {
            get
            {
                return verticalCorrectionRate;
            }
            set
            {
                verticalCorrectionRate = value;
            }
        }

        /// <summary>
        /// 足の固定更新
        /// </summary>
        private void UpdateGroundPoint()
        {
            // If any of the four foot references is missing, neither foot is updated.
            var ground = groundL.target == null ||
                groundL.src == null ||
                groundR.target == null ||
                groundR.src == null;

            if (ground)
            {
                return;
            }

            // Each target is reset to its foot bone's current world position. The IK part, set to
            // weight 1, then holds its control point there.
            groundL.target.position = groundL.src.position;
            groundR.target.position = groundR.src.position;
        }

        /// <summary>
        /// 屈伸更新
        /// </summary>
        private void UpdateCrouch()
        {
            var myself = GetCrouchMySelfPoint();
            var target = GetCrouchTargetPoint();

            // The child is lowered only when the reference point is above the target. For example,
            // myself y 1.2, target y 1.0 and crouchRate 0.5 lower it by 0.1, and a reference below
            // the target changes nothing.
            var diff = myself.y - target.y;

            if (diff > 0)
            {
                var pos = scaleChild.localPosition;
                pos.y -= diff * crouchRate;
                scaleChild.localPosition = pos;
            }
        }

        /// <summary>
        /// 自身のポイント位置取得
        /// </summary>
        private Vector3 GetCrouchMySelfPoint()
        {
            // Without an explicit myself point, scaleChild's own world position is the reference.
            return (crouchMyselfPoint ?? scaleChild).position;
        }

        /// <summary>
        /// 目標のポイント位置取得
        /// </summary>
        private Vector3 GetCrouchTargetPoint()
        {
            if (crouchTargetPoint)
            {
                return crouchTargetPoint.position;
            }

            // Without a target transform, the target is computed. The child's local position is
            // divided by the root's lossy scale and then mapped through the root's matrix. If the
            // root's own scale is the only scaling, for example 2, a local y of 1 becomes 0.5, and
            // the matrix maps it back to a 1-unit offset.
            var scale = scaleRoot.lossyScale;
            var childLocalSize = scaleChild.localPosition;

            childLocalSize.x *= 1.0F / scale.x;
            childLocalSize.y *= 1.0F / scale.y;
            childLocalSize.z *= 1.0F / scale.z;

            return scaleRoot.localToWorldMatrix.MultiplyPoint3x4(childLocalSize);
        }

        /// <summary>
        /// 屈伸クリア
        /// </summary>
        public void ClearCrouch()
        {
            crouchTargetPoint = null;
            crouchMyselfPoint = null;
            isCrouching = false;

            RemoveGroundIKTarget(ref groundL);
            RemoveGroundIKTarget(ref groundR);
        }

        /// <summary>
        /// ターゲットの削除
        /// </summary>
        private void RemoveGroundIKTarget(ref GroundInfo ground)
        {
            // Clearing the part's target first disables it, which destroys its control point. Only
            // then is the foot target object destroyed.
            ikController[ground.ikID].Target = null;

            if (ground.target)
            {
                Destroy(ground.target.gameObject);
                ground.target = null;
            }
        }

        /// <summary>
        /// 屈伸開始(自分自身)
        /// </summary>
        public void SetCrouch()
        {
            // Crouches against the computed point, with scaleChild as the reference.
            crouchTargetPoint = null;
            crouchMyselfPoint = null;
            isCrouching = true;

            CreateGroundIKTarget(ref groundL);
            CreateGroundIKTarget(ref groundR);
        }

        /// <summary>
        /// 屈伸開始(ターゲットの設定)
        /// </summary>
        public void SetCrouch(Transform target)
        {
            // Crouches toward the given transform's height, with scaleChild as the reference.
            crouchTargetPoint = target;
            crouchMyselfPoint = null;
            isCrouching = true;

            CreateGroundIKTarget(ref groundL);
            CreateGroundIKTarget(ref groundR);
        }

        /// <summary>
        /// 屈伸開始(ターゲットと自身の設定)
        /// </summary>
        public void SetCrouch(Transform target, Transform myself)
        {
            // Crouches toward target, measuring from myself instead of scaleChild.
            crouchTargetPoint = target;
            crouchMyselfPoint = myself;
            isCrouching = true;

            CreateGroundIKTarget(ref groundL);
            CreateGroundIKTarget(ref groundR);
        }

        /// <summary>
        /// ターゲットの追加
        /// </summary>
        private void CreateGroundIKTarget(ref GroundInfo ground)
        {
            // The target starts at the foot bone's current world position and is parented to this
            // actor. It is then set as the IK target at weight 1, so the control point sits on it.
            ground.src = ikController[ground.ikID].TerminalBone;

            var target = new GameObject(ground.ikID.ToString());
            target.hideFlags |= HideFlags.DontSave;

            ground.target = target.transform;
            ground.target.SetParent(transform);
            ground.target.position = ground.src.position;

            var part = ikController[ground.ikID];

            part.SetTarget(ground.target);
            part.Weight = 1;
        }

        /// <summary>
        /// 補正の初期化
        /// </summary>
        public void InitCorrect()
        {
            // Stops crouching but keeps the foot IK targets, which only ClearCrouch removes. It
            // also resets the root offset to zero.
            if (isCrouching)
            {
                isCrouching = false;
            }

            SetCorrectPosition(Vector3.zero);
        }

        /// <summary>
        /// 補正位置の更新
        /// </summary>
        public void SetCorrectPosition(Vector3 correctPos)
        {
            // The per-frame correction only touches scaleChild, so this root offset persists until
            // it is set again.
            scaleRoot.localPosition = correctPos;
        }

        /// <summary>
        /// 屈伸中:外部アクセス専用
        /// </summary>
        public bool Crouching => isCrouching;

        /// <summary>
        /// 屈伸割合プロパティ
        /// </summary>
        public float CrouchRate
        {
            get
            {
                return crouchRate;
            }
            set
            {
                crouchRate = value;
            }
        }
    }
}
