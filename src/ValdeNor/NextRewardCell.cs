/*
 * Shows one upcoming reward item, with its name, count and icon, and animates its swap with its
 * neighbours. Initialize fills the texts and hands the icon load, with its completion callback, to
 * EventTop.SetItemSprite. FadeOut and FadeIn are DOTween sequences of the same 0.3 second length
 * that each move the cell and change its CanvasGroup alpha together, so EventTop's rotation can
 * start both at once on the outgoing and incoming cells.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Menu;
using ValdeNor.Item;
using System;
using DG.Tweening;

namespace ValdeNor
{
    namespace UI
    {
        /// <summary>
        /// 次の報酬用セル
        /// </summary>
        public class NextRewardCell : MonoBehaviour
        {
            [SerializeField] private Image itemImage;           // アイテム画像
            [SerializeField] private Text itemNameText;         // アイテム名
            [SerializeField] private Text itemCountText;        // アイテム数
            [SerializeField] private CanvasGroup canvasGroup;   // キャンバスグループ
            [SerializeField] private RectTransform cellRT;      // セルのRectTransform
            /// <summary>
            /// Reassigned by each fade call.
            /// </summary>
            private Sequence sequence;                          // 並行処理
            private float duration = 0.3f;                      // アニメーションにかかる時間

            /// <summary>
            /// 初期化
            /// </summary>
            public void Initialize(EventTop eventTop, int itemId, int itemType, string name, int count, Action endAction = null)
            {
                itemNameText.text = name;
                itemCountText.text = count.ToString();
                // endAction is passed straight through, so the caller's load counter advances when
                // this cell's icon callback fires.
                eventTop.SetItemSprite(itemId,  itemType, itemImage, ItemManager.Instance.GetIconSize(ItemIconSize.Medium), endAction);
            }

            /// <summary>
            /// フェードアウト
            /// </summary>
            public void FadeOut()
            {
                // Moves the cell down to local Y -15 while alpha falls from 1 to 0, then
                // deactivates the cell until its next FadeIn.
                sequence = DOTween.Sequence();
                sequence
                    .Append(cellRT.DOLocalMoveY(-15, duration))
                    .Join(DOVirtual.Float(1, 0, duration, value => { canvasGroup.alpha = value; }))
                    .OnComplete(() => this.gameObject.SetActive(false));
            }

            /// <summary>
            /// フェードイン
            /// </summary>
            public void FadeIn()
            {
                // The cell starts 30 units above rest and is activated before animating, since
                // FadeOut left it inactive; it then slides to 0 while alpha rises from 0 to 1.
                cellRT.localPosition = new Vector2(0, 30);
                this.gameObject.SetActive(true);

                sequence = DOTween.Sequence();
                sequence
                    .Append(cellRT.DOLocalMoveY(0, duration))
                    .Join(DOVirtual.Float(0, 1, duration, value => { canvasGroup.alpha = value; }));
            }
        }
    }
}
