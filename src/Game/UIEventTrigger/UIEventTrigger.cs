/*
 * Turns pointer events on a UI element into click, long-press, drag and drop callbacks, building
 * on FlickTrigger. OnPointerDown starts a press, and a per-frame Update subscription counts how
 * long it is held to fire LongPressAction, either once past a threshold or repeatedly at a
 * shrinking interval. OnPointerUp decides whether the press was a click and destroys any drag
 * visuals. When drops are active, CreateDragObject puts an empty object and an image copy under
 * the canvas that follow the pointer. The receiving trigger's OnDrop reads the dragged trigger's
 * flags and MyNumber. The shared flags isPressing, isDragging, isEnabledLongPress and isFlick tie
 * these handlers together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UniRx;
using UniRx.Triggers;

namespace Game.UIEventTrigger
{
    using FlickTrigger;

    public class UIEventTrigger : FlickTrigger, IDropHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		public Action ClickAction	                    { get; set; }	// クリックの時に呼び出されるアクション
		public Action LongPressAction                   { get; set; }	// 長押しの時に呼び出されるアクション
        /// <summary>
        /// Invoked from OnBeginDrag only while IsActiveBeginDrag and IsActiveDrop are both true.
        /// </summary>
        public Action BeginDragAction                   { get; set; }
        /// <summary>
        /// Receives the pointer movement since the last OnDrag as previous minus current position,
        /// so moving 10 px right gives (-10, 0).
        /// </summary>
        public Action<Vector2> DragAction               { get; set; }
        public Action DropAction                        { get; set; }   // ドロップする時に呼び出されるアクション
        /// <summary>
        /// Invoked right after the drag visuals are created, whether by long press or at drag
        /// start.
        /// </summary>
        public Action StartDragObjectAction             { get; set; }
        /// <summary>
        /// Invoked on every pointer up, even when no drag visuals existed, but on focus loss only
        /// if some existed.
        /// </summary>
        public Action EndDragObjectAction               { get; set; }

        //
        // ドロップ迎え入れ側のみ
        //
        public int MyNumber                             { get; set; }   // 0, 1, 2番目にセットした位置
        /// <summary>
        /// Written by OnDrop on the receiving trigger, just before DropAction runs, with the
        /// dragged trigger's MyNumber.
        /// </summary>
        public int TargetNumber                         { get; private set; }   // ドロップしたされた位置


        /// <summary>
        /// Used only to find the canvas RectTransform for converting screen positions.
        /// </summary>
        [Header("ドラッグオブジェクトの親のCanvasScaler")]
		[SerializeField]
        CanvasScaler canvasScaler;

        /// <summary>
        /// Hold threshold in single-fire mode and the first interval in repeat mode.
        /// </summary>
        [Header("長押しが反応するまでの時間(s)")]
        [SerializeField]
        float longPressIntervalTime = 0.5f;
        /// <summary>
        /// When false, single-fire mode keeps firing LongPressAction (and rebuilding drag visuals)
        /// every frame once past the threshold.
        /// </summary>
        [Header("長押しの反応が1回のみかどうか(ture:１回のみ)")]
        [SerializeField]
        bool isOnceLongPress;
        [Header("長押し中に一定間隔で長押しが反応するかどうか(true:一定間隔 false:長押し反応時間後押している間ずっと)")]
        [SerializeField]
        bool isRepeatLongPress;
        /// <summary>
        /// With the defaults, the repeat interval runs 0.5, 0.4, 0.3, 0.2, 0.1 and then stays at
        /// 0.1.
        /// </summary>
        [Header("押している間反応する一定間隔の最短時間(s)")]
        [SerializeField]
        float intervalMinLimit = 0.1f;
        [Header("押している間反応する一定間隔の加速時間(s)")]
        [SerializeField]
        float intervalTimeSpeedUp = 0.1f;

        /// <summary>
        /// When false, the drag visuals are created in OnBeginDrag instead of after a long press.
        /// </summary>
        [Header("true: 長押しでドラッグ＆ドロップする false: タップ(ドラッグ)したとき (ドラッグ＆ドロップ出来るときのみ)")]
        [SerializeField]
        private bool isLongPressDragAndDrop = true;

        /// <summary>
        /// Time held so far, reset to 0 at each repeat firing and on release.
        /// </summary>
        float pressingTime;
        /// <summary>
        /// Current repeat interval, reset to longPressIntervalTime on press, release and focus
        /// loss.
        /// </summary>
        float intervalTime = 0.5f;

        /// <summary>
        /// Goes false once a long press fires or drag visuals are made; while false, release
        /// produces no click and other triggers accept this one as a drop source.
        /// </summary>
        bool isEnabledLongPress = true;
        bool isPressing;
        bool isDragging;

        Vector2 dragPos = Vector2.zero;

        /// <summary>
        /// Saved on press so the Update loop can place the drag visuals, since it has no event of
        /// its own.
        /// </summary>
        PointerEventData pointerEventData;
        RectTransform canvasRectTransform;
        /// <summary>
        /// Grandparent of this object; the drag visuals are parented here rather than under this
        /// object.
        /// </summary>
        Transform canvasTran;

        /// <summary>
        /// Carries a CanvasGroup that stops it blocking raycasts; positioned together with
        /// cloneObject.
        /// </summary>
        GameObject draggingObject;
        GameObject cloneObject;

        bool isActiveClick = true;
        public bool IsActiveClick
        {
            get
            {
                return isActiveClick;
            }
            set
            {
                isActiveClick = value;
            }
        }

        bool isActiveLongPress = true;
        public bool IsActiveLongPress
        {
            get
            {
                return isActiveLongPress;
            }
            set
            {
                isActiveLongPress = value;
            }
        }

        bool isActiveBeginDrag = true;
        public bool IsActiveBeginDrag
        {
            get
            {
                return isActiveBeginDrag;
            }
            set
            {
                isActiveBeginDrag = value;
            }
        }

        bool isActiveDrag = true;
        public bool IsActiveDrag
        {
            get
            {
                return isActiveDrag;
            }
            set
            {
                isActiveDrag = value;
            }
        }

        bool isActiveDrop = true;
        /// <summary>
        /// Gates more than OnDrop: it also gates BeginDragAction, drag-visual creation and
        /// repositioning.
        /// </summary>
        public bool IsActiveDrop
        {
            get
            {
                return isActiveDrop;
            }
            set
            {
                isActiveDrop = value;
            }
        }

        protected override void Start()
        {
            // Base setup runs first; the Update subscription is tied to this object's lifetime
            // through AddTo.
            base.Start();

            canvasTran = this.transform.parent.parent;
			
			// Updateを検知する
			this.UpdateAsObservable()
			    .Subscribe(_ =>
			    {
			        // 押されていて、ドラッグではなかったら
			        if (isPressing && !isDragging)
			        {
			            // 押してる時間をカウントする
			            pressingTime += Time.deltaTime;
                        
                        // リピートでないとき
                        if (!isRepeatLongPress)
                        {
                            // 長押し反応時間を超えたら
                            if (pressingTime >= longPressIntervalTime)
                            {
                                // 1回のみ反応(無効)にしていたら
                                if (isOnceLongPress && !isEnabledLongPress)
                                    return;

                                // 長押しアクションがセットされていて、活動中なら
                                if (LongPressAction != null && isActiveLongPress)
                                    LongPressAction();

                                // ドロップ迎え入れアクションが引数されていて、活動中で、ドラッグアンドドロップを長押しで行う場合なら
                                if (DropAction != null && isActiveDrop && isLongPressDragAndDrop)
                                {
                                    // カードをドラッグ(コピー)するオブジェクトを生成して
                                    // カードを薄くしたり、重ねて表示する
                                    CreateDragObject(pointerEventData);

                                    // カードをドラッグ(コピー)する時ののイベント
                                    if (StartDragObjectAction != null)
                                        StartDragObjectAction();
                                }

                                // Suppresses the click on release and marks this trigger as a
                                // valid drop source; with isOnceLongPress it also stops further
                                // firing.
                                isEnabledLongPress = false;
                                isFlick = true;
                            }
                        }
                        // リピートの時
                        else
                        {
                            // In repeat mode the drag visuals are never created by the Update
                            // loop.
                            if (pressingTime >= intervalTime)
                            {
                                // 間隔時間は0にセット
                                pressingTime = 0f;
                                // 長押しアクションがセットされていて、活動中なら
                                if (LongPressAction != null && isActiveLongPress)
                                    LongPressAction();

                                // 間隔時間を短くする
                                AccelerationIntervalTime();
                            }
                        }
                    }
                }
            ).AddTo(this);
		}

        public void OnPointerDown(PointerEventData eventData)
        {
			// 押されたときの処理
            isPressing = true;
            pointerEventData = eventData;
            dragPos = pointerEventData.position;
            // Each press starts the repeat sequence from the full interval rather than the
            // accelerated one.
            intervalTime = longPressIntervalTime;
	    }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A click needs no long press, drag or flick during the press.
            if (isEnabledLongPress && !isDragging && !isFlick && ClickAction != null && isActiveClick)
                ClickAction();

            pressingTime = 0f;
            intervalTime = longPressIntervalTime;

            // During a drag the flags are left for OnEndDrag, so a drop target's OnDrop, which the
            // EventSystem sends after pointer up, still sees isEnabledLongPress false.
            if (!isDragging)
            {
                isEnabledLongPress = true;
                isFlick = false;
            }
            isPressing = false;


            // Drag visuals disappear on release even while a drag is still in progress.
            if (draggingObject != null)
            {
                Destroy(draggingObject);
                draggingObject = null;
            }

            if (cloneObject != null)
            {
                Destroy(cloneObject);
                cloneObject = null;
            }

            // カードをドラッグ(コピー)するオブジェクトを破棄した時のイベント
            if (EndDragObjectAction != null)
                EndDragObjectAction();
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            if (isActiveBeginDrag)
            {
                // Setting isDragging also stops the Update loop from counting the press.
                isDragging = true;

                if (BeginDragAction != null && isActiveDrop)
                    BeginDragAction();

                // タップでドラッグ＆ドロップの時は、長押しのよう処理をする
                if (!isLongPressDragAndDrop && isActiveDrop)
                {
                    // Tap mode handles drag start the same way a completed long press does.
                    CreateDragObject(eventData);
                    isFlick = true;
                    isEnabledLongPress = false;

                    if (StartDragObjectAction != null)
                        StartDragObjectAction();
                }
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (isActiveDrag && isDragging)
            {
                // The base drag handling runs only while this trigger both allows and is in a
                // drag.
                base.OnDrag(eventData);

                // カードをドラッグ(コピー)するオブジェクトを時
                if (!isEnabledLongPress && isActiveDrop && draggingObject != null)
                    UpdateDragObjectTransform(eventData);

                if (DragAction != null)
                {
                    Vector2 dragObjectPos = new Vector2(dragPos.x - eventData.position.x, dragPos.y - eventData.position.y);
                    DragAction(dragObjectPos);
                    // Storing the new position makes the next delta relative to this event rather
                    // than to the press start.
                    dragPos = eventData.position;
                }
            }
        }

        //
        // ドロップされたときのイベントは、移動先側にある
        //
        public void OnDrop(PointerEventData eventData)
        {
            // ドロップイベントがあてられていて、活動中なら
            if (DropAction != null && isActiveDrop)
            {
                // ドロップされた方を取得して、ドラッグ中で、長押しされていて、番号が違っていたら
                UIEventTrigger otherEvent = eventData.pointerDrag.GetComponent<UIEventTrigger>();
                // The source must be mid-drag with its long press consumed and sit in a different
                // slot; dropping onto the same MyNumber does nothing.
                if (otherEvent != null && otherEvent.isDragging && !otherEvent.isEnabledLongPress && MyNumber != otherEvent.MyNumber)
                {
                    TargetNumber = otherEvent.MyNumber;
                    DropAction();
                }
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            isDragging = false;
            isEnabledLongPress = true;
            isFlick = false;
        }

        //
        // 押している途中で範囲外に出た時のイベント
        //
        public void OnPointerExit(PointerEventData eventData)
        {
		    // 押している判定中で、ドラッグは無くて、長押しがセットされていて、活動中なら
            if (isPressing && !isDragging && LongPressAction != null && isActiveLongPress)
            {
                // Leaving the element cancels counting, and isEnabledLongPress false blocks the
                // click on a later release; this happens only when a long-press action is set and
                // active.
                isPressing = false;
                isEnabledLongPress = false;
            }
        }

        //
        // 指(マウス)についてくるドラッグアイコンを生成
        //
        void CreateDragObject(PointerEventData eventData)
        {
            // 生成されていたら破棄
            if (draggingObject != null)
                Destroy(draggingObject);

            // ドラッグ用のオブジェクト生成して、キャンバスの子にして、最初に移動する
            draggingObject = new GameObject("DraggingObject");
            draggingObject.transform.SetParent(canvasTran);
            // First sibling draws beneath the canvas's other children, while the clone below is
            // made last sibling so it draws on top.
            draggingObject.transform.SetAsFirstSibling();
            draggingObject.transform.localScale = Vector3.one;

            // クローン用のオブジェクト生成して、キャンバスの子にして、最後に移動する
            if (cloneObject != null)
                Destroy(cloneObject);

            cloneObject = new GameObject("CloneActor");
            cloneObject.transform.SetParent(canvasTran);
            cloneObject.transform.SetAsLastSibling();
            cloneObject.transform.localScale = Vector3.one;

            // ドラッグオブジェクトの位置更新
            UpdateDragObjectTransform(eventData);

            // ドラッグオブジェクトの設定
            var canvasGroup = draggingObject.AddComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = false;

            var clone = cloneObject.AddComponent<Image>();
            // Requires an Image on this object, whose sprite and size the clone copies.
            var original = this.GetComponent<Image>();
            clone.sprite = original.sprite;
            clone.rectTransform.sizeDelta = original.rectTransform.sizeDelta;
            clone.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            // With raycasts off, the pointer reaches the drop targets under the clone.
            clone.raycastTarget = false;
        }

        //
        // カーソル(マウス)の位置を更新
        //
        void UpdateDragObjectTransform(PointerEventData eventData)
        {
            if (canvasRectTransform == null)
                canvasRectTransform = canvasScaler.GetComponent<RectTransform>();

            // Maps screen pixels to a canvas-centred position: with a 1080-wide canvas on a
            // 1920-pixel screen the scale is 0.5625, so x=960 gives 540 - 540 = 0, the centre, and
            // TransformPoint then converts it to world space.
            float canvasWidthScale = canvasRectTransform.rect.width / Screen.width;
            float canvasHeightScale = canvasRectTransform.rect.height / Screen.height;
            float widthDiv2 = canvasRectTransform.rect.width * 0.5f;
            float heightDiv2 = canvasRectTransform.rect.height * 0.5f;

            draggingObject.transform.position = canvasRectTransform.TransformPoint(new Vector2(
                eventData.position.x * canvasWidthScale - widthDiv2,
                eventData.position.y * canvasHeightScale - heightDiv2));

            cloneObject.transform.position = canvasRectTransform.TransformPoint(new Vector2(
                eventData.position.x * canvasWidthScale - widthDiv2,
                eventData.position.y * canvasHeightScale - heightDiv2));
        }

        //
        // 間隔時間を更新
        //
        void AccelerationIntervalTime()
        {
            // Each repeat firing shortens the interval by intervalTimeSpeedUp, clamped to
            // intervalMinLimit.
            intervalTime -= intervalTimeSpeedUp;

            if (intervalTime < intervalMinLimit)
                intervalTime = intervalMinLimit;
        }

        void OnApplicationFocus(bool focus)
        {
            // Losing focus can skip pointer up and end-drag events, so all press and drag state is
            // reset here.
            if (!focus)
            {
                pressingTime = 0f;
                intervalTime = longPressIntervalTime;

                isPressing = false;
                isDragging = false;
                isFlick = false;
                isEnabledLongPress = true;

                if (EndDragObjectAction != null)
                {
                    if (draggingObject != null || cloneObject != null)
                        EndDragObjectAction();
                }

                if (draggingObject != null)
                {
                    Destroy(draggingObject);
                    draggingObject = null;
                }

                if (cloneObject != null)
                {
                    Destroy(cloneObject);
                    cloneObject = null;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clearing the callbacks drops references to outside handlers once this object is
            // gone.
            ClickAction = null;
            LongPressAction = null;
            BeginDragAction = null;
            DragAction = null;
            DropAction = null;
            StartDragObjectAction = null;
            EndDragObjectAction = null;

            // The drag visuals are under the canvas, not under this object, so destroying this
            // object would leave them behind.
            if (draggingObject != null)
            {
                Destroy(draggingObject);
                draggingObject = null;
            }

            if (cloneObject != null)
            {
                Destroy(cloneObject);
                cloneObject = null;
            }
        }
    }
}
