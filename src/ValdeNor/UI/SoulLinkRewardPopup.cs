/*
 * Popup that lists soul link level-up rewards. Initialize clones rewardCell once per entry under
 * content, subscribes the OK button and returns this so calls can be chained. Pressing OK plays
 * the close animation, and once it emits, the popup sends 1 on bgp and completes it.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using VELBEVEX.Network;
using System;

namespace ValdeNor.UI
{
    /// <summary>
    /// ソウルリンクのLvUP報酬理め
    /// </summary>
    public class SoulLinkRewardPopup : PopupBase
    {
        [SerializeField]
        private Button okButton;
        [SerializeField]
        private Transform content;
        [SerializeField]
        private SoulLinkRewardCell rewardCell;

        public SoulLinkRewardPopup Initialize(DancerSoulLinkRewardList.ResponseBody.BasicData.RewardData[] datas)
        {
            for(int i = 0; i < datas.Length; i++)
            {
                var cell = Instantiate(rewardCell);
                cell.transform.SetParent(content, false);
                cell.gameObject.SetActive(true);

                cell.Initialize(datas[i]);
            }

            // Each Initialize call adds another OK subscription, so it is meant to be called once
            // per popup.
            okButton.OnClickAsObservable()
                .Subscribe(OnTap)
                .AddTo(this);

            return this;
        }

        private void OnTap(Unit _)
        {
            // 閉じるアニメーション
            popAnim.Close()
                .Subscribe(__ => {
                    // bgpを通知して終了
                    bgp.OnNext(1);
                    // Completing bgp ends the stream after the single value.
                    bgp.OnCompleted();
                })
                .AddTo(this);
        }
    }
}
