/*
 * Positions and drives a skinned-mesh UI overlay during the battle. Start waits until
 * DanceBattleUtility.DanceBattle exists and then runs Init once. Init does nothing while
 * DanceBattleMain.ShowUI is false. Otherwise it places two bones from world anchors through Set
 * and gives the renderer its own material copy. It then subscribes streams that rerun Set on
 * screen resize, swap the texture by field attribute or rival killer trick notice, toggle the
 * canvas, and replay the "In" animation every frame. All these subscriptions are tied to this
 * GameObject's lifetime.
 */
using Game.Require;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace ValdeNor.DanceBattle.UI
{
    public class DanceBattleOutSideCorrect : MonoBehaviour
    {
        [SerializeField] SkinnedMeshRenderer meshRenderer;
        /// <summary>
        /// Selects the CameraManager camera that Set uses both for projecting the anchors and for
        /// the canvas conversion.
        /// </summary>
        [SerializeField] GameCameraType cameraType;
        [SerializeField] Transform leftBone;
        [SerializeField] Transform rightBone;
        [SerializeField] RectTransform canvasRect;
        [SerializeField] Transform left;
        [SerializeField] Transform right;
        [SerializeField] Animator animator;
        [SerializeField] BpmUI tapBpmUI;
        /// <summary>
        /// Indexed by the field attribute's value minus one. The last entry is used while a rival
        /// killer trick is being notified.
        /// </summary>
        [SerializeField] Texture[] textures;

        /// <summary>
        /// キラートリック通知(表示)中(発動準備中はWaitを使うので除外)かどうか
        /// </summary>
        bool IsNotificateRivalKillerTrick { get => DanceBattleMain.CurrentState == DanceBattleState.RivalKillerTrick || (DanceBattleMain.CurrentState == DanceBattleState.BookingKillerTrick && !DanceBattleUtility.DanceBattle.IsEndSameTiming && !DanceBattleUtility.DanceBattle.IsShowPlayerKillerTrick && DanceBattleUtility.DanceBattle.IsShowRivalKillerTrick); }

        void Start()
        {
            // Checks every frame until the battle object exists. Take(1) then ends the wait, so
            // Init runs once.
            this.UpdateAsObservable()
                .Where(_ => DanceBattleUtility.DanceBattle != null)
                .Take(1)
                .Subscribe(_ => {
                    Init();
                })
                .AddTo(gameObject);
        }

        void Init()
        {
            if (DanceBattleMain.ShowUI == false)
            {
                return;
            }

            // Set runs before any subscription, so the bones are placed immediately.
            Set();
            var material = meshRenderer.material;
            // The copy is assigned as the shared material, so the mainTexture writes below change
            // only this copy.
            var instanceMaterial = Instantiate(material);
            meshRenderer.sharedMaterial = instanceMaterial;

            // Baseline for the resize check. The closure updates it, so Set runs once for each
            // real change.
            var prevWidth = Screen.width;
            var prevHeight = Screen.height;

            this.ObserveEveryValueChanged(_ => Screen.width)
                .CombineLatest(this.ObserveEveryValueChanged(_ => Screen.height),
                    (w, h) =>
                    {
                        // CombineLatest emits when either dimension changes. Comparing against the
                        // last recorded pair lets a change such as 1920x1080 to 1080x1920 pass
                        // once, with both values updated together.
                        var isUpdate = w != prevWidth || h != prevHeight;
                        if (isUpdate)
                        {
                            prevWidth = w; prevHeight = h;
                        }
                        return isUpdate;
                    }
                )
                .Where(f => f)
                .Subscribe(_ =>
                {
                    Set();
                }).AddTo(gameObject);

            // Attribute changes pass only after IsStartRP. GetHashCode on an enum returns its
            // underlying value, so an attribute whose value is 2 selects textures[1]. While the
            // rival killer trick is being notified, the last texture is chosen instead.
            this.ObserveEveryValueChanged(_ => DanceBattleUtility.DanceBattle.CurrentAttribute)
                .Where(_ => DanceBattleUtility.DanceBattle.IsStartRP.Value)
                .CombineLatest(this.ObserveEveryValueChanged(__ => IsNotificateRivalKillerTrick), (l, r) => { return r == false ? l.GetHashCode() - 1 : textures.Length - 1; })
                .Subscribe(index =>
                {
                    meshRenderer.sharedMaterial.mainTexture = textures[index];
                })
                .AddTo(gameObject);

            // The canvas is shown while a rival killer trick is being notified. It is also shown
            // during Fever, as long as the player's killer trick is neither shown nor being
            // prepared or performed.
            this.ObserveEveryValueChanged(_ => IsNotificateRivalKillerTrick)
                .CombineLatest(this.ObserveEveryValueChanged(_ => DanceBattleUtility.DanceBattle.CurrentAttribute == FieldAttribute.Fever
                                                                                                && !(DanceBattleUtility.DanceBattle.IsShowPlayerKillerTrick || DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing)), (l, r) => { return l || r; })
                .Subscribe(flag =>
                {
                    canvasRect.gameObject.SetActive(flag);
                })
                .AddTo(gameObject);

            // Once IsStartRP is true, replays the animation every frame until EndingDemo. When
            // that state is reached, the stream completes and hides the canvas.
            this.UpdateAsObservable()
                .Where(_ => DanceBattleUtility.DanceBattle.IsStartRP.Value)
                .TakeWhile(_ => !(DanceBattleMain.CurrentState == DanceBattleState.EndingDemo))
                .Subscribe(__ =>
                {
                    PlayAnimation();
                },
                () =>
                {
                    canvasRect.gameObject.SetActive(false);
                }
                )
                .AddTo(gameObject);
        }

        void Set()
        {
            // Both variables come from the same camera type.
            var mainCamera = DontDestroy<CameraManager>.Instance.GetCamera(cameraType);
            var canvasCamera = DontDestroy<CameraManager>.Instance.GetCamera(cameraType);

            // Projects the two world anchors to screen pixels, then converts each one to a point
            // local to canvasRect.
            var leftPos = RectTransformUtility.WorldToScreenPoint(mainCamera, left.position);
            var rightPos = RectTransformUtility.WorldToScreenPoint(mainCamera, right.position);

            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, leftPos, canvasCamera, out Vector2 convertPos1);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, rightPos, canvasCamera, out Vector2 convertPos2);

            // The canvas-local points are written directly as the bones' positions.
            leftBone.position = convertPos1;
            rightBone.position = convertPos2;
        }

        void PlayAnimation()
        {
            // Skipped while the canvas is hidden, so the animation is driven only while it is
            // visible.
            if (animator == null || !canvasRect.gameObject.activeSelf)
            {
                return;
            }

            // Seeks layer 0's "In" state to the normalized time tapBpmUI.AnimationTime every
            // frame. The animation therefore follows that value, not its own clock.
            animator.Play("In", 0, tapBpmUI.AnimationTime);
        }
    }
}
