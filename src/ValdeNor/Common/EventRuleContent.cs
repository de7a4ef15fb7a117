/*
 * Shows a rule image on a BaseRuleContent<Unit> item. Initialize sets fadeLength, puts the sprite
 * on the image (or clears it when null) and tints it white either way. It then calls endAction at
 * once, if one is given. OnDestroy clears the sprite before the base class cleans up.
 */
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using System;
using UnityEngine.UI;

namespace ValdeNor.Common
{
    /// <summary>
    /// イベントルールを表示するスクリプト
    /// </summary>
    public class EventRuleContent : BaseRuleContent<Unit>
    {
        /// <summary>
        /// ルールを表示するイメージ
        /// </summary>
        [SerializeField] Image ruleImage;
        /// <summary>
        /// 画像を表示する処理
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="endAction"></param>
        public void Initialize(Sprite sprite, Action endAction = null)
        {
            // Half the screen width, so a 1080-pixel-wide screen gives a fadeLength of 540.
            fadeLength = Screen.width * 0.5f;
            if (sprite != null)
            {
                ruleImage.sprite = sprite;
                ruleImage.color = Color.white;
            }
            else
            {
                ruleImage.sprite = null;
                ruleImage.color = Color.white;
            }
            if (endAction != null)
            {
                endAction();
            }

        }

        protected override void OnDestroy()
        {
            ruleImage.sprite = null;

            base.OnDestroy();
        }
    }
}
