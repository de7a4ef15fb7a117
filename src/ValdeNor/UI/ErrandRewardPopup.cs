/*
 * Shows an errand result's grade and its rewards. Initialize labels SuccessType 1, 2 or 3 and
 * leaves the grade text unchanged for any other value. It writes one line per reward, plays a get
 * SE and returns itself for chaining. Pressing OK runs the close animation, then calls OnNext(1)
 * and OnCompleted on bgp.
 */
using VELBEVEX.Network;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    /// <summary>
    /// お使い成功＆報酬確認ポップアップのクラス
    /// </summary>
    public class ErrandRewardPopup : PopupBase
    {
        /// <summary>
        /// 成功テキスト
        /// </summary>
        [SerializeField]
        private Text successText = default;

        /// <summary>
        /// 報酬テキスト
        /// </summary>
        [SerializeField]
        private Text rewardText = default;

        /// <summary>
        /// OKボタン
        /// </summary>
        [SerializeField]
        private Button okButton = default;

        /// <summary>
        /// ポップアップの初期化処理
        /// </summary>
        /// <param name="data"></param>
        public ErrandRewardPopup Initialize(ErrandInfo.ResponseBody.BasicData.ErrandResultData data)
        {
            //成功したかどうかで情報を改めて出力
            if (data.SuccessType == 1)
            {
                //成功
                successText.text = "成功";
            }
            else if (data.SuccessType == 2)
            {
                //大成功
                successText.text = "大成功";
            }
            else if (data.SuccessType == 3)
            {
                //超成功
                successText.text = "超成功";
            }

            //報酬を取得
            rewardText.text = string.Empty;
            // The text is reset first and then built line by line. Rewards A×2 and B×1 give
            // "A×2\nB×1\n", ending in a newline, and an empty list leaves the text empty.
            for (int i = 0; i < data.RewardList.Length; i++)
            {
                rewardText.text += $"{data.RewardList[i].ItemName}×{data.RewardList[i].AddCount}\n";
            }

            //獲得SE再生
            CRI.Adx2.SoundManager.PlaySe("SE_SYS_TELOP_GET", 0f, 0f, 0f, 1f, 0f, null, null);

            // Returning this lets callers chain Open(), as Errand does.
            return this;
        }

        /// <summary>The OK button, as the scene joined it.</summary>
        protected override void InitializeUI()
        {
            // AddTo(this) disposes the click subscription when this popup is destroyed.
            okButton.OnClickAsObservable().Subscribe(CloseAction).AddTo(this);
        }

        /// <summary>
        /// ポップアップを閉じる
        /// </summary>
        private void CloseAction(Unit _)
        {
            // bgp is told only after the close animation emits, so any completion handling follows
            // the visible close.
            popAnim.Close().Subscribe(__ =>
            {
                //コールバックでコルーチンに通知
                bgp.OnNext(1);
                bgp.OnCompleted();
            }).AddTo(this);
        }
    }

}
