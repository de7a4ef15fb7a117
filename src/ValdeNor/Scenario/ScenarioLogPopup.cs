/*
 * A popup listing message log rows. Initialize clones the row template once per log entry and
 * scrolls to the newest row, and InitializeUI wires the close button and input. Closing plays the
 * close animation before completing bgp. The clones are tracked in contentList and destroyed with
 * the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.UI;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// シナリオのメッセージログを一覧するポップアップ。閉じると値を送らずに完了する。
    /// </summary>
    public class ScenarioLogPopup : PopupBase
    {
        [SerializeField]
        private Button closeButton;

        /// <summary>ログ1行のテンプレート</summary>
        [SerializeField]
        private MessageLogContent logContent;

        [SerializeField]
        private Transform contentParent;

        [SerializeField]
        private ScrollRect scrollRect;

        private List<MessageLogContent> contentList = new List<MessageLogContent>();

        /// <summary>
        /// ログの行を作る。ボイスの再生ボタンはフルボイスのシナリオでボイスのある行にだけ出す
        /// </summary>
        public ScenarioLogPopup Initialize(List<MessageLogData> logList, bool isFullVoice)
        {
            // The template is active only while cloning, so the clones start active.
            logContent.gameObject.SetActive(true);
            foreach (var log in logList)
            {
                // Rows are added under contentParent in list order.
                var content = Instantiate(logContent, contentParent);
                content.Set(log, isFullVoice);
                contentList.Add(content);
            }
            logContent.gameObject.SetActive(false);

            // 最新のログ（末尾）を表示する
            if (scrollRect != null)
            {
                scrollRect.verticalNormalizedPosition = 0f;
            }
            // Returns this so the call can be chained; calling it again appends more rows instead
            // of replacing them.
            return this;
        }

        protected override void InitializeUI()
        {
            closeButton.OnClickAsObservable()
                .Subscribe(_ => OnCloseButtonClicked())
                .AddTo(this);
            AddInputEvent();
        }

        private void OnCloseButtonClicked()
        {
            // bgp is completed only after the close animation emits, and only when it is set.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    if (bgp != null)
                    {
                        bgp.OnCompleted();
                    }
                })
                .AddTo(this);
        }

        private void OnDestroy()
        {
            // Rows already destroyed elsewhere fail Unity's null check and are skipped.
            foreach (var content in contentList)
            {
                if (content != null)
                {
                    Destroy(content.gameObject);
                }
            }
            contentList.Clear();
        }
    }
}
