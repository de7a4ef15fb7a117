/*
 * Shows a reward popup whose content is filled by one of several Initialize overloads before it is
 * shown. Each overload sets the header text, either from an argument or from localized text. It
 * then adds content: item rows through CreateItemContent, a skill-tree item or count message in
 * the message area, or a card through CreateGetCardContent. CreateItemContent merges rewards with
 * the same item ID and type into one row tracked in itemContentList, and chooses the list area or
 * the message area by IsNotMessage. Tapping the button, wired in InitializeUI, closes the popup
 * and then completes bgp so anything waiting on it continues.
 */
using ValdeNor.Card;
using ValdeNor.Character;
using ValdeNor.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UDebug = UnityEngine.Debug;
using UGameObject = UnityEngine.GameObject;
using UButton = UnityEngine.UI.Button;
using UText = UnityEngine.UI.Text;
using UTransform = UnityEngine.Transform;

namespace ValdeNor.UI
{
    /// <summary>
    /// 報酬ポップアップ
    /// </summary>
    public class RewardPopup : PopupBase
    {
        [UnityEngine.SerializeField]
        private UButton tapButton = null;
        [UnityEngine.SerializeField]
        private UText messageText = null;
        [UnityEngine.SerializeField]
        private UText getText = null;
        [UnityEngine.SerializeField]
        private UTransform contentParent = null;
        [UnityEngine.SerializeField]
        private ItemContent itemContent = null;
        [UnityEngine.SerializeField]
        private UTransform msContentParent = null;
        [UnityEngine.SerializeField]
        private ItemContent msItemContent = null;
        [UnityEngine.SerializeField]
        private GetCardContent getCardContent = null;
        [UnityEngine.SerializeField]
        private UGameObject effectParentObj = null;
        [UnityEngine.SerializeField]
        private UGameObject subTitleImageObj = null;

        // アイテムコンテントリスト
        private List<ItemContent> itemContentList = new List<ItemContent>();

        /// <summary>
        /// 報酬リストを作成する
        /// </summary>
        /// <param name="rewardData">報酬情報　配列</param>
        /// <param name="getText">所得文字列</param>
        /// <returns>自インスタンス</returns>
        public RewardPopup Initialize(RewardData[] rewardData, string getText = null)
        {
            // Each entry goes through the single-reward overload, so duplicates are merged and the
            // header is rewritten per entry with the same getText; an empty array adds nothing,
            // does not set the header and skips popAnim.Hide.
            for (int i = 0; i < rewardData.Length; i++)
            {
                Initialize(rewardData[i], getText);
            }

            return this;
        }

        /// <summary>
        /// 報酬リストを作成する
        /// </summary>
        /// <param name="rewardData">報酬情報　配列</param>
        /// <param name="getText">所得文字列</param>
        /// <returns>自インスタンス</returns>
        public RewardPopup Initialize(RewardData rewardData, string getText = null)
        {
            // Hiding the pop animation first is shared by most overloads; the GetCardInfo overload
            // does not do it.
            popAnim.Hide();
            // Null or empty getText falls back to the localized reward header.
            if (!string.IsNullOrEmpty(getText))
            {
                this.getText.text = getText;
            }
            else
            {
                this.getText.text = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Reward.GetText);
            }

            CreateItemContent(rewardData.ItemID, rewardData.AddCount, rewardData.ItemType, rewardData.ItemName);
            return this;
        }

        /// <summary>
        /// 報酬リストを作成する
        /// </summary>
        /// <param name="rewardData">報酬情報</param>
        /// <returns>自インスタンス</returns>
        public RewardPopup Initialize(SkillTreeRewardData rewardData)
        {
            popAnim.Hide();
            getText.text = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Reward.GetText);
            messageText.gameObject.SetActive(true);
            // Active, Stylish and Elegant rewards show the value after the name, e.g. name "Power"
            // with RewardValue 5 gives "Power + 5"; every other type shows the name alone.
            switch (rewardData.ItemType)
            {
                case SkillTreeItemType.Active:
                case SkillTreeItemType.Stylish:
                case SkillTreeItemType.Elegant:
                    messageText.text = $"{rewardData.ItemName} + {rewardData.RewardValue}";
                    break;
                default:
                    messageText.text = rewardData.ItemName;
                    break;
            }

            // Skill-tree rewards always go to the message area and are not added to
            // itemContentList, so repeated calls create separate objects instead of merging.
            ItemContent itemContent = Instantiate(this.msItemContent, msContentParent);
            itemContent.gameObject.SetActive(true);
            itemContent.SetItemContent(rewardData);
            return this;
        }

        /// <summary>
        /// 報酬リストを作成する
        /// </summary>
        /// <param name="count">所得個数</param>
        /// <param name="isAllGet">全て所得したか</param>
        /// <returns>自インスタンス</returns>
        public RewardPopup Initialize(int count, bool isAllGet, int itemId = 0, ItemType itemType = ItemType.None)
        {
            popAnim.Hide();
            getText.text = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Reward.GetTextPresent);
            // With isAllGet only the count message appears, e.g. 3 gives "3件のアイテム"; otherwise one
            // item row is added. itemName is not passed there, so if the type falls in the message
            // area the message text becomes empty.
            if (isAllGet)
            {
                messageText.gameObject.SetActive(true);
                messageText.text = $"{count}件のアイテム";
            }
            else
            {
                CreateItemContent(itemId, count, itemType);
            }

            return this;
        }

        /// <summary>
        /// 報酬リストを作成する
        /// </summary>
        /// <param name="count">所得個数</param>
        /// <param name="isTomorrow">明日の報酬かどうか</param>
        /// <returns>自インスタンス</returns>
        public RewardPopup Initialize(int itemId, int count, bool isTomorrow = false, string itemName = "", ItemType itemType = ItemType.None)
        {
            popAnim.Hide();
            if (!isTomorrow)
            {
                // itemName and count are passed as the first and second format arguments to the
                // localized text.
                getText.text = string.Format(LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.LoginBonus.AcquisitionMessage), itemName, count);
            }
            else
            {
                getText.text = string.Format(LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.LoginBonus.GetTextTomorrow), itemName, count);
                // 明日のログインボーナスを表示する場合は、取得ログインボーナスの演出と無い文を変更したい
                effectParentObj.SetActive(false);
                // These two objects are changed only on the tomorrow path; no other overload sets
                // them back.
                subTitleImageObj.SetActive(true);
            }

            CreateItemContent(itemId, count, itemType, itemName);
            return this;
        }

        /// <summary>
        /// 引き寄せ時のガチャ報酬リストを作成する
        /// </summary>
        /// <param name="data">取得したカード情報</param>
        /// <returns>自インスタンス</returns>
        public RewardPopup Initialize(GetCardInfo data)
        {
            getText.text = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Reward.GetText);
            CreateGetCardContent(data);
            return this;
        }

        private void CreateItemContent(int itemID, int itemNum, ItemType itemType = ItemType.None, string itemName = "")
        {
            // Rows are matched by both ID and type: rewards of ID 10, type Item, with counts 3 and
            // then 2 produce one row, created with 3 and then given 2 through AddItemCount.
            var content = itemContentList.FirstOrDefault(i => i.ItemData.ItemID == itemID && i.ItemData.ItemType == itemType);
            // 同じアイテムの場合
            if (content != null)
            {
                // 個数増加
                content.AddItemCount(itemNum);
            }
            else
            {
                ItemContent content2 = null;
                // Types accepted by IsNotMessage get a row under contentParent; all others show
                // itemName in the single messageText, so a later message-type reward replaces the
                // earlier text.
                if (IsNotMessage(itemType))
                {
                    // 生成
                    content2 = Instantiate(itemContent, contentParent);
                }
                else
                {
                    // 生成し、メッセージの設定や、メッセージを出すようにする
                    messageText.gameObject.SetActive(true);
                    messageText.text = itemName;
                    content2 = Instantiate(msItemContent, msContentParent);
                }

                content2.gameObject.SetActive(true);
                content2.SetItemContent(itemID, itemType, itemNum, string.Empty, default(UnityEngine.Vector2));

                // リストに追加
                itemContentList.Add(content2);

            }
        }

        private void CreateGetCardContent(GetCardInfo data)
        {
            // The card is set up at once but activated only after loading ends: SkipWhile drops
            // frames while AssetLoader.IsLoading is true, Take(1) runs the subscriber on the first
            // frame after that, and AddTo ends the subscription if the popup is destroyed first.
            var newCardItemContent = Instantiate(getCardContent, contentParent);
            newCardItemContent.Set(data);
            this.UpdateAsObservable()
            .SkipWhile(_ => VELBEVEX.AssetBundle.AssetLoader.IsLoading)
            .Take(1)
            .Subscribe(_ =>
            {//ロード中の隙間ができると0に戻してしまうため、最初の読み込みが完了したらアクティブにする
                newCardItemContent.gameObject.SetActive(true);
                newCardItemContent.PlayReflectionAnim(true);

                //限界突破のエフェクト
                newCardItemContent.LimitBreakOrItemConversion(true);
            })
            .AddTo(this);
        }

        /// <summary>
        /// メッセージとして残さないタイプかどうか判定する
        /// </summary>
        private bool IsNotMessage(ItemType itemType)
        {
            // None, the listed non-item types and any type not named here fall to false and use
            // the message area.
            switch (itemType)
            {
                case ItemType.Item:
                case ItemType.Material:
                case ItemType.InGame:
                case ItemType.Point:
                case ItemType.StarDust:
                case ItemType.SoulLink:
                case ItemType.Shop:
                case ItemType.FreeStar:
                    return true;
                case ItemType.None:
                case ItemType.Ticket:
                case ItemType.TamaTama:
                case ItemType.Numelon:
                case ItemType.Character:
                case ItemType.Time:
                case ItemType.Fragment:
                case ItemType.VipPoint:
                case ItemType.NanashiPiece:
                case ItemType.Stamina:
                default:
                    return false;
            }
        }

        private void OnDestroy()
        {
            // Drops the references to the created rows; the row objects themselves are not
            // destroyed here.
            itemContentList.Clear();
            itemContentList = null;
        }

        protected override void InitializeUI()
        {
            // The subscription is tied to the popup's lifetime through AddTo.
            tapButton.OnClickAsObservable().Subscribe(OnClickTapButton).AddTo(this);
        }

        private void OnClickTapButton(Unit a)
        {
            // The bgp signal is sent only once Close emits, so a waiter resumes after closing
            // starts its result; when bgp is null nothing is signalled.
            base.Close().Subscribe(_ => {
                // nullチェック
                if (bgp != null)
                {
                    // 戻り値を送る。動かないとき、Wait()で処理が止まるため。
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                }
            }).AddTo(this);
        }
    }
}
