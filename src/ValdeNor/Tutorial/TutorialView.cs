/*
 * Runs the tutorial overlay on its own canvas: a dimming mask image, a caption panel with name,
 * message, buttons and character sprite, and tutorial cursors. MoveUI reparents a target element
 * under uiRoot and recomputes its position, size and rotation so it stays where it was on screen,
 * recording it and its cursor. BackUI restores every recorded element and destroys every cursor,
 * so it pairs with one or more MoveUI calls. Dialog methods create popups through the PopupManager
 * singleton and return UniRx observables that callers subscribe to for the user's choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Require;
using GameObjectExtension;
using ValdeNor;
using ValdeNor.UI;
using UniRx;
using UniRx.Triggers;
using System;
using System.Linq;
using VELBEVEX.AssetBundle;
using VELBEVEX.Excel;
using VELBEVEX.Network;
using static VELBEVEX.Network.TutorialGacha;
using ValdeNor.Common;

namespace ValdeNor.Tutorial
{
    public class TutorialView : MonoBehaviour
    {
        #region Serialize Fields

        /// <summary>
        /// Its worldCamera is the target camera for MoveUI's coordinate conversion and is swapped
        /// by ChangeLayer and ResetLayer.
        /// </summary>
        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private Transform uiRoot;

        [SerializeField]
        private Image mask;

        [SerializeField]
        private ResistUserNamePopup resistUserNamePopupPref;

        [SerializeField]
        private TutorialCompleteRewardPopup tutorialCompleteRewardPrefab;

        [SerializeField]
        private FirstTransitController firstTransitPopup;

        [SerializeField]
        private GameObject popupDialogPrefab;

        [SerializeField]
        private GameObject captionPanelPrefab;

        [SerializeField]
        private GameObject tutorialCursor;

        #endregion

        #region Variables

        /// <summary>
        /// Elements moved by MoveUI with mask true; BackUI restores them and empties the list.
        /// </summary>
        private List<GameObject> movedUIs = new List<GameObject>();
        /// <summary>
        /// Every cursor MoveUI creates, whether or not its element was moved; BackUI destroys them
        /// all.
        /// </summary>
        private List<GameObject> cursors = new List<GameObject>();
        public CaptionPanel captionPanel;
        /// <summary>
        /// Navi popup kept between ShowNaviDialog calls so later calls reuse one popup; nothing in
        /// this class resets it to null.
        /// </summary>
        private PopupAnimatorCustom popupAnimator;
        /// <summary>
        /// Last page index reported by the navi popup, used as the starting page when
        /// ShowNaviDialog is called with first false.
        /// </summary>
        private int selectIndex;

        #endregion

        #region Methods

        private void Start()
        {
            // captionPanel only exists after Start, so Reset and the caption methods below depend
            // on Start having run.
            var captionPanelObj = Instantiate(captionPanelPrefab);
            // Passing false keeps the prefab's local layout under the canvas instead of preserving
            // its world position.
            captionPanelObj.transform.SetParent(canvas.gameObject.transform, false);
            // 各要素の取得
            captionPanel = captionPanelObj.GetComponent<CaptionPanel>();
            // 発言部位置調整
            var rectTransform = captionPanel.messageRoot.GetComponent<RectTransform>();
            var position = rectTransform.localPosition;
            // Only the message root's y is fixed, to 210 local units; x and z keep the prefab
            // values.
            rectTransform.localPosition = new Vector3(position.x, 210f, position.z);
            captionPanelObj.SetActive(false);
            mask.gameObject.SetActive(false);
        }

        /// <summary>
        /// チュートリアルシーン用 チュートリアルで使用するUIを表示する
        /// </summary>
        public void Show()
        {
            // The activeSelf checks make repeat calls no-ops. Deactivating the canvas also hides
            // the caption panel, which Start parented to it.
            if (!canvas.gameObject.activeSelf)
            {
                canvas.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// チュートリアルシーン用 チュートリアルで使用するUIを非表示にする
        /// </summary>
        public void Hide()
        {
            if (canvas.gameObject.activeSelf)
            {
                canvas.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// チュートリアル用のUIの表示等を初期化する
        /// </summary>
        public void Reset()
        {
            mask.gameObject.SetActive(false);
            captionPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// 対象のCanvasとレイヤー、カメラを変更する
        /// </summary>
        /// <param name="layerName"></param>
        public void ChangeLayer(string layerName = "Popup")
        {
            // The camera swap waits, via UpdateAsObservable, for the first frame on which
            // Generator.IsGenerated is true. It runs once because of Take(1).
            canvas.SetLayer(layerName);
            this.UpdateAsObservable()
                .Where(_ => Generator.IsGenerated)
                .Take(1)
                .Subscribe(_ =>
                    {
                        canvas.worldCamera = DontDestroy<CameraManager>.Instance.GetCamera(GameCameraType.PopUp);
                    }
                );
        }

        public void ResetLayer()
        {
            // Same deferred pattern as ChangeLayer, returning to the UI layer and the UI camera.
            canvas.SetLayer("UI");
            this.UpdateAsObservable()
                .Where(_ => Generator.IsGenerated)
                .Take(1)
                .Subscribe(_ =>
                    {
                        canvas.worldCamera = DontDestroy<CameraManager>.Instance.GetCamera(GameCameraType.UI);
                    }
                );
        }

        /// <summary>
        /// チュートリアル用の画面覆いを表示する
        /// </summary>
        /// <param name="maskAlpha"></param>
        public void ShowMask(float maskAlpha = 0.9f)
        {
            // Color is a struct, so a new one is built with only alpha replaced and assigned back;
            // the Image's RGB stays.
            var color = mask.color;
            mask.color = new Color(color.r, color.g, color.b, maskAlpha);

            // IsActive means active in hierarchy and enabled, so with an inactive parent this
            // still calls SetActive(true) on the mask itself.
            if (!mask.IsActive())
                mask.gameObject.SetActive(true);
        }

        /// <summary>
        /// チュートリアルで使用している画面覆いを非表示にする
        /// </summary>
        public void HideMask()
        {
            if (mask.IsActive())
                mask.gameObject.SetActive(false);
        }

        /// <summary>
        /// TutorialUIのコンポーネントを持つゲームオブジェクトをmaskの最前面に移動し
        /// 子オブジェクトにTutorialCursorを生成する
        /// </summary>
        /// <param name="go"></param>
        /// <param name="position"></param>
        public void MoveUI(GameObject go, bool mask = true,
            Vector2? position = null, Vector3? rotation = null)
        {
            // The bool parameter mask shadows the mask Image field in this method and only decides
            // whether the element is moved. go must carry a TutorialUI, both for cursorParent here
            // and for BackUI.
            var tutorialUI = go.GetComponent<TutorialUI>();
            if (mask)
            {
                // UIをCanvasの一番後ろに持っていく
                var animator = go.GetComponentInParent<Animator>();
                // Disables the nearest Animator on go or an ancestor while it is moved. BackUI
                // calls Back first, so its lookup runs from the restored parent and finds this
                // same Animator again.
                if (animator != null)
                {
                    animator.enabled = false;
                }

                // 前の状態を保持
                var corners = new Vector3[4];
                var beforeRectTransform = go.GetComponent<RectTransform>();
                // World corners come bottom-left, top-left, top-right, bottom-right, so
                // corners[2]-corners[1] is the top edge. Vector3.Angle returns its unsigned angle
                // to the x axis, from 0 to 180; for example, edge (1,1,0) gives 45.
                beforeRectTransform.GetWorldCorners(corners);
                var angle = Vector3.Angle(Vector2.right, corners[2] - corners[1]);

                //worldSpaceでの座標に変換
                var cameraFrom = go.GetComponentInParent<Canvas>().worldCamera;

                // false keeps the old local values, which are all overwritten below.
                go.transform.SetParent(uiRoot.gameObject.transform, false);

                var rectTransform = go.GetComponent<RectTransform>();
                var parentRectTransform = uiRoot.GetComponent<RectTransform>();
                Vector2 localCorner;
                // Each corner goes world to screen through the source camera, then screen to
                // uiRoot-local through this canvas's camera, so the element stays at the same
                // screen spot. For pivots other than top-right, the position is taken from corner 0
                // along the bottom and left edges in proportion to the pivot.
                var conversion = corners
                    .Select(v => RectTransformUtility.WorldToScreenPoint(cameraFrom, v))
                    .Select(v =>
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, v, canvas.worldCamera, out localCorner);
                        return localCorner;
                    })
                    .ToArray();

                // 座標を変更
                if (rectTransform.pivot == new Vector2(1f, 1f))
                {
                    // PivotがRightTopならWorldCornersでの右上を反映
                    rectTransform.localPosition = new Vector3(conversion[2].x, conversion[2].y, rectTransform.localPosition.z);
                }
                else
                {
                    // 上記以外は前の状態により依存する座標からPivot基盤の座標になるよう計算し反映
                    // なお、WorldCornersにて取得した各Cornerがどのような状態で取得されたものかと言うのは未確認のため、
                    // Angleの大きさによってはズレが生じる可能性があることに注意
                    var pivotPosition = conversion[0] + (conversion[3] - conversion[0]) * rectTransform.pivot.x + (conversion[1] - conversion[0]) * rectTransform.pivot.y;
                    // The pivot point lies along the bottom edge by pivot.x and along the left
                    // edge by pivot.y. For example, with pivot (0.5,0.5), corner 0 at (0,0),
                    // corner 1 at (0,100) and corner 3 at (200,0), it gives (100,50), the centre.
                    rectTransform.localPosition = new Vector3(pivotPosition.x, pivotPosition.y, rectTransform.localPosition.z);
                }
                // Width is the top edge length and height is the left edge length, in uiRoot-local
                // units, so a rotated element keeps its own size rather than its bounding box.
                rectTransform.sizeDelta = new Vector2((conversion[2] - conversion[1]).magnitude, (conversion[1] - conversion[0]).magnitude);
                rectTransform.eulerAngles = new Vector3(0f, 0f, angle);
                // With mask false nothing is recorded; the element stays in place and only gets a
                // cursor.
                movedUIs.Add(go);
            }

            // TutorialUIにセットされてるcursorParentの子オブジェクト以下にTutorialCursorを生成する
            // ※自身が指先を持たない場合はcursorParentに指定
            var cursor = Instantiate(tutorialCursor);
            // Passing false keeps the cursor prefab's local transform, so without a position
            // argument it sits at the prefab's local offset.
            cursor.transform.SetParent(tutorialUI.cursorParent != null ? tutorialUI.cursorParent : go.transform, false);
            if (position != null)
            {
                cursor.transform.localPosition = position.Value;
            }

            if (rotation != null)
            {
                // eulerAngles is world-space, so the rotation argument is absolute and not
                // relative to the cursor's parent.
                cursor.transform.eulerAngles = new Vector3(rotation.Value.x, rotation.Value.y, rotation.Value.z);
            }

            cursors.Add(cursor);
        }

        /// <summary>
        /// 移動したUIを元に戻し、TutorialCursorを削除する
        /// </summary>
        public void BackUI()
        {
            // 動かしたUIの配置を戻す
            foreach (var obj in movedUIs)
            {
                obj.GetComponent<TutorialUI>().Back();
                var animator = obj.GetComponentInParent<Animator>();
                if (animator != null)
                {
                    animator.enabled = true;
                }
            }

            // Both lists are cleared after their loops, so a second BackUI call without a new
            // MoveUI does nothing. Destroy takes effect at the end of the frame.
            movedUIs.Clear();

            // 各オブジェクトのTutorialCursorを削除する
            foreach (var cursor in cursors)
            {
                Destroy(cursor);
            }

            cursors.Clear();
        }

        public IObservable<string> NameInput()
        {
            // Each call creates a new name dialog; the returned stream is whatever the popup's
            // Open emits.
            var animator = DontDestroy<PopupManager>.Instance.CreateCustomDialog(resistUserNamePopupPref);
            return ((ResistUserNamePopup)animator.Popup)
                .Initialize()
                .Open();
        }

        /// <summary>
        /// 調整依頼ダイアログを表示する
        /// ポップアップが表示できている場合は１つのポップアップで次、前のデータを表示する
        /// </summary>
        /// <param name="itemList">チュートリアルで表示するデータ</param>
        /// <param name="alwaysShowButton">常に進行ボタンを表示する 初回のみ</param>
        /// <param name="first">初回はtrue</param>
        /// <returns></returns>
        public IObservable<int> NaviDialog(List<FirstTransitData.Param> itemList, bool alwaysShowButton, bool first = true)
        {
            return ShowNaviDialog(itemList, alwaysShowButton, first);
        }


        private IObservable<int> ShowNaviDialog(List<FirstTransitData.Param> itemList, bool alwaysShowButton, bool first)
        {
            // A Subject is returned so selectIndex is updated before callers see each index. With
            // a null or empty itemList no popup opens and the returned stream neither emits nor
            // completes.
            var result = new Subject<int>();

            // 最初に表示する場合は０で初期化
            if(first){
                // With first false the popup resumes at the last reported page; for example, after
                // it reported 2, the next call opens at 2.
                selectIndex = 0;
            }
            
            if(itemList != null && itemList.Count > 0){
                if (popupAnimator == null){
                    popupAnimator = DontDestroy<PopupManager>.Instance.CreateCustomDialog(firstTransitPopup);
                }
                var popup = (FirstTransitController)popupAnimator.Popup;
                popup.Init(itemList, alwaysShowButton, selectIndex);
                // Completion is forwarded to the Subject. AddTo ends the subscription when this
                // view's GameObject is destroyed.
                popup.Open(true)
                    .Subscribe(
                        x => {
                            selectIndex = x;
                            result.OnNext(x);
                        },
                        () => result.OnCompleted()
                    ).AddTo(gameObject);
            }
            
            return result.AsObservable();
        }

        /// <summary>
        /// 報酬表示ポップアップ
        /// </summary>
        /// <param name="rewards"></param>
        /// <returns></returns>
        public IObservable<Unit> ShowCardSelectPopup(global::VELBEVEX.Network.TutorialCompRewardList.ResponseBody.BasicData.RewardData[] rewards)
        {
            // This local shadows the navi popup field; a new reward popup is created on every
            // call.
            var popupAnimator = DontDestroy<PopupManager>.Instance.CreateCustomDialog(tutorialCompleteRewardPrefab);
            var popup = (TutorialCompleteRewardPopup)popupAnimator.Popup;
            popup.Init(rewards);

            // Polls popup.IsReady each frame and opens the popup on the first true value. Take(1)
            // completes that stream, which ContinueWith waits for. The next ContinueWith then
            // wraps the last value from the reward popup in RewardData for a RewardPopup, whose
            // Open supplies the final Unit.
            return this.ObserveEveryValueChanged(_ => popup.IsReady)
                .Where(isReady => isReady)
                .Take(1)
                .ContinueWith(_ => popup.Open(true))
                .ContinueWith(data =>
                {
                    // 獲得カードの確認
                    var animator = DontDestroy<PopupManager>.Instance.CreateCustomDialog(DontDestroy<PopupManager>.Instance.RewardPopup);
                    var enhanceRel = (RewardPopup)animator.Popup;
                    return enhanceRel
                        .Initialize(new ValdeNor.UI.RewardData(data))
                        .Open(true);
                })
                .AsUnitObservable();
        }

        /// <summary>
        /// 確認ダイアログ表示
        /// </summary>
        public IObservable<int> ConfirmDialog(string title, string message, string okLabel,
            string cancelLabel)
        {
            
            // A fresh dialog is instantiated from the prefab on each call, with no parent given,
            // and OpenYesNo's int stream is returned unchanged.
            var dialog = Instantiate(popupDialogPrefab).GetComponent<PopupDialog>();
            return dialog.Initialize().OpenYesNo(title, message, okLabel, cancelLabel, true)
                .Do(_ => {
                },
                () => {

                });
        }

        public void ShowMessageArea()
        {
            // Clears the text first so ShowDefault shows no leftover message from an earlier step.
            captionPanel.messageText.text = string.Empty;
            captionPanel.ShowDefault();
        }

        public void HideMessageArea()
        {
            captionPanel.Hide();
        }

        public void ShowButtons(string okLabel, string cancelLabel)
        {
            captionPanel.ShowButtons(okLabel, cancelLabel);
        }

        public void HideButtons()
        {
            captionPanel.HideButtons();
        }

        public IObservable<Unit> ShowChara(int charaId, int faceId)
        {
            // The spacer shows at once, but the sprite and chara2dParent only once the sprite
            // arrives. A load error is logged and still passed on to the subscriber.
            captionPanel.chara2dSpacer.SetActive(true);
            return new AssetLoadObservable<Sprite>(
                    AssetLoader.LoadAsObservable<Sprite>(AssetPath.Chara2dImage(charaId, faceId)))
                .Do(
                    spr =>
                    {
                        captionPanel.chara2dImage.sprite = spr;
                        captionPanel.chara2dParent.SetActive(true);
                    },
                    err => Debug.LogError($"SetImage Error: {err.Message}")
                ).AsUnitObservable();
        }

        public void ShowName(string name)
        {
            captionPanel.nameText.text = name;
        }

        public void ShowMessage(string message)
        {
            captionPanel.messageText.text = message;
        }

        #endregion

        #region AssetLoad

        /// <summary>
        /// Disposing only raises a flag; no resource is released.
        /// </summary>
        public class AssetLoadDisposable : IDisposable
        {
            public bool Disposed { get; private set; }

            public void Dispose()
            {
                Disposed = true;
            }
        }

        public class AssetLoadObservable<T> : IObservable<T>
        {
            private IObservable<T> observable;
            private AssetLoadDisposable disposable;

            public AssetLoadObservable(IObservable<T> observable)
            {
                this.observable = observable;
            }

            /// <summary>
            /// Callbacks read the disposable field, which holds the handle from the latest
            /// Subscribe. Once that handle is disposed, values, errors and completion are dropped,
            /// while the inner subscription keeps running.
            /// </summary>
            public IDisposable Subscribe(IObserver<T> observer)
            {
                disposable = new AssetLoadDisposable();
                observable.Subscribe(
                    res => { if (!disposable.Disposed) observer.OnNext(res); },
                    err => { if (!disposable.Disposed) observer.OnError(err); },
                    () =>
                    {
                        if (!disposable.Disposed) observer.OnCompleted();
                    }
                );
                return disposable;
            }
        }

        #endregion
    }
}
