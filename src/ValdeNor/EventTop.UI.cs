/*
 * Binds each event top button to its handler. The subscriptions end with this component, and each
 * extra call to SetUIs would add another set of handlers.
 */
using UniRx;

namespace ValdeNor
{
    namespace Menu
    {
        public partial class EventTop
        {
            /// <summary>
            /// 各ボタンの登録
            /// </summary>
            private void SetUIs()
            {
                danceButton.OnClickAsObservable().Subscribe(OnClickDanceButton).AddTo(this);
                ruleButton.OnClickAsObservable().Subscribe(OnClickRuleButton).AddTo(this);
                storyButton.OnClickAsObservable().Subscribe(OnClickStoryButton).AddTo(this);
                eventMissionButton.OnClickAsObservable().Subscribe(OnClickEventMissionButton).AddTo(this);
                pointButton.OnClickAsObservable().Subscribe(OnClickPointButton).AddTo(this);
                // The ranking reward button ignores the click value and opens the popup directly.
                rankingRewardButton.OnClickAsObservable().Subscribe(_ => ShowRankingRewardPopup()).AddTo(this);
                rankingButton.OnClickAsObservable().Subscribe(OnClickRankingButton).AddTo(this);
                exchangeButton.OnClickAsObservable().Subscribe(OnClickExchangeButton).AddTo(this);
            }
        }
    }
}
