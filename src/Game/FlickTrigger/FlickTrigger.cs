using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.FlickTrigger
{
    /// <summary>
    /// 横方向のフリックを検知して、向きを通知するトリガーです
    /// </summary>
    public class FlickTrigger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>フリック時に呼び出されるアクション(左へ払うと1、右へ払うと-1)</summary>
        public Action<int> FlickAction { get; set; }

        /// <summary>フリックを受け付けるかどうか</summary>
        public bool IsActiveFlick { get; set; } = true;

        [Header("フリックと判定する横方向の最短距離(px)")]
        [SerializeField]
        private float flickDistance = 50f;

        [Header("フリックと判定するドラッグの最長時間(s)")]
        [SerializeField]
        private float flickTime = 0.3f;

        /// <summary>
        /// Set once the current drag has moved far enough to count as a flick, so a release
        /// that ends it is not treated as a click.
        /// </summary>
        protected bool isFlick;

        private Vector2 beginPos;
        private float beginTime;

        protected virtual void Start()
        {
            isFlick = false;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            beginPos = eventData.position;
            beginTime = Time.unscaledTime;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // ドラッグ中に一定距離を超えたらフリック扱いにする
            if (!isFlick && IsActiveFlick && Mathf.Abs(eventData.position.x - beginPos.x) >= flickDistance)
            {
                isFlick = true;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // Only a quick horizontal swipe counts; a slow drag (such as a drag and drop) does
            // not flick.
            float diff = eventData.position.x - beginPos.x;
            bool flicked = IsActiveFlick && enabled && Mathf.Abs(diff) >= flickDistance && Time.unscaledTime - beginTime <= flickTime;
            isFlick = false;

            if (flicked && FlickAction != null)
            {
                FlickAction(diff < 0f ? 1 : -1);
            }
        }

        protected virtual void OnDestroy()
        {
            FlickAction = null;
        }
    }
}
