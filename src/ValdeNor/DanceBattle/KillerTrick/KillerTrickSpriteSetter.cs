/*
 * A face image button for choosing a killer trick partner. Set stores the tap action and enables
 * the button only when taps are allowed, and the click subscription made once in Awake calls
 * whatever action is stored at the moment of the tap.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle.KillerTrick
{
    /// <summary>
    /// キラートリック相方選択の顔画像(タップで選べる)
    /// </summary>
    public class KillerTrickSpriteSetter : MonoBehaviour
    {
        /// <summary>顔画像</summary>
        [SerializeField]
        private Image image = null;

        /// <summary>タップ判定</summary>
        [SerializeField]
        private Button button = null;

        /// <summary>タップ時のアクション</summary>
        private Action tapAction = null;

        void Awake()
        {
            // Subscribed once for the component's lifetime; later Set calls only swap the stored
            // action and never add subscriptions.
            button.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    if (tapAction != null)
                    {
                        tapAction();
                    }
                })
                .AddTo(this);
        }

        /// <summary>
        /// 画像とタップ時のアクションを設定する
        /// </summary>
        /// <param name="sprite">顔画像</param>
        /// <param name="tapAction">タップ時のアクション(nullならタップできない)</param>
        /// <param name="isTappable">タップを受け付けるかどうか</param>
        public void Set(Sprite sprite, Action tapAction, bool isTappable = false)
        {
            SetSprite(sprite);

            // Example: Set(sprite, action) with the default isTappable false stores null and
            // disables the button, even though an action was passed.
            this.tapAction = isTappable ? tapAction : null;
            button.interactable = this.tapAction != null;
        }

        /// <summary>
        /// 画像を設定する
        /// </summary>
        public void SetSprite(Sprite sprite)
        {
            // Leaves the tap action and the interactable state as they are.
            image.sprite = sprite;
        }

        void OnDestroy()
        {
            tapAction = null;
        }
    }
}
