/*
 * Binds the shop's tabs and buttons to their handlers; each subscription ends with this component.
 */
using UniRx;

namespace ValdeNor.Menu
{
    public partial class Shop
    {
        /// <summary>
        /// タブとボタンの登録（スター・アイテム・イベントのタブ、購入処理完了、購入履歴、並び替え、各種規約）
        /// </summary>
        private void SetUIs()
        {
            starToggle.OnValueChangedAsObservable().Subscribe(ClickedStarToggle).AddTo(this);
            itemToggle.OnValueChangedAsObservable().Subscribe(ClickedItemToggle).AddTo(this);
            // Do runs before the handler, so eventRelationObj is shown or hidden to match the
            // event tab before ClickedEventToggle receives the value.
            eventToggle.OnValueChangedAsObservable().Do(eventRelationObj.SetActive).Subscribe(ClickedEventToggle).AddTo(this);
            buyCompleteButton.OnClickAsObservable().Subscribe(ClickedBuyCompleteButton).AddTo(this);
            buyHistoryButton.OnClickAsObservable().Subscribe(ClickedHistoryButton).AddTo(this);
            sortButton.OnClickAsObservable().Subscribe(OpenSortPopup).AddTo(this);
            termsButton.OnClickAsObservable().Subscribe(ClikedTermsButton).AddTo(this);
        }
    }
}
