/*
 * Fills a purchase-completed popup with the bought item's name and its count before and after
 * purchase, optionally with a bonus item, and closes it from either button. Each Initialize
 * overload returns a signal that fires once the item icon has been created, or at once when no
 * icon is loaded, so callers can wait for the content to be ready. Closing plays the close
 * animation and only then emits 1 on bgp and completes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ValdeNor.LocalizeText;
using ValdeNor.Item;
using UniRx;
namespace ValdeNor.UI
{
    public class PurchaseCompletedPopup : PopupBase
    {
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button okButton;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text itemNameText;
        [SerializeField]
        private Text beforeCountText;
        [SerializeField]
        private Text afterCountText;
        [SerializeField]
        private Text bonusItemNameText;
        [SerializeField]
        private Text bonusItemCountText;
        [SerializeField]
        private Transform itemIconParent;
        [SerializeField]
        private GameObject bonusObj;

        /// <summary>
        /// Fixed 35x35 size for the bonus icon; the item overload uses the shared medium preset
        /// instead.
        /// </summary>
        private Vector2 bonusIconSize = new Vector2(35, 35);

        private void ClosePopup()
        {
            // AddTo ties the subscription to this component, so it is dropped if the popup is
            // destroyed mid-animation.
            popAnim.Close().Subscribe(_ =>
            {
                bgp.OnNext(1);
                bgp.OnCompleted();
            }).AddTo(this);
        }

        public IObservable<Unit> Initialize(string name,int totalStar, int beforeStar, string bonusName,int  bonusCount,int bonusId)
        {
            // A ReplaySubject keeps the value, so a caller subscribing after the icon callback has
            // already run still gets it and the completion.
            var subject = new ReplaySubject<Unit>();
            nameText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.PurchaseCompleted), name);
            itemNameText.text = name;
            beforeCountText.text = beforeStar.ToString();
            afterCountText.text = totalStar.ToString();
            // Null or empty bonus name means no icon is loaded, so the signal fires immediately in
            // the else branch.
            if(!string.IsNullOrEmpty(bonusName))
            {
                bonusObj.SetActive(true);
                bonusItemNameText.text = bonusName;
                bonusItemCountText.text = bonusCount.ToString();
                ItemManager.Instance.CreateItemImage(bonusId, itemIconParent, bonusIconSize,ItemType.None, () => {
                    subject.OnNext(Unit.Default);
                    subject.OnCompleted();
                });
            }
            else
            {
                subject.OnNext(Unit.Default);
                subject.OnCompleted();
            }
            return subject.AsObservable();
        }
        public IObservable<Unit> Initialize(string name,int itemId,int totalCount,int beforeCount,int itemType)
        {
            var subject = new ReplaySubject<Unit>();
            nameText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.PurchaseCompleted), name);
            itemNameText.text = name;
            afterCountText.text = totalCount.ToString();
            beforeCountText.text = beforeCount.ToString();
            // Hides the parent's own Image before the item icon is created inside it.
            itemIconParent.GetComponent<Image>().enabled = false;
            // The int itemType is cast to ItemType to pick the icon style.
            ItemManager.Instance.CreateItemImage(itemId, itemIconParent, ItemManager.Instance.GetIconSize(ItemIconSize.Medium),(ItemType)itemType,() =>
            {
                subject.OnNext(Unit.Default);
                subject.OnCompleted();
            });
            
            return subject.AsObservable();
        }

        protected override void InitializeUI()
        {
            // The scene joined the close and OK buttons.
            closeButton.OnClickAsObservable().Subscribe(OnCloseButtonClicked).AddTo(this);
            okButton.OnClickAsObservable().Subscribe(OnOkButtonClicked).AddTo(this);
        }

        /// <summary>
        /// Close and OK behave the same: both play the close animation and then notify bgp.
        /// </summary>
        private void OnCloseButtonClicked(Unit _)
        {
            ClosePopup();
        }

        private void OnOkButtonClicked(Unit _)
        {
            ClosePopup();
        }
    }
}
