/*
 * Drives one row of the exchange list. Initialize copies a row's values, restores its selected
 * count and loads two icons through the parent's SetSprite, passing endAction only with the item
 * icon. Start wires the minus and plus buttons so that a press steps once and holding repeats.
 * Each step stays between 0 and the remaining count and is reported to the parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using ValdeNor.Menu;
using ValdeNor.Item;

namespace ValdeNor.UI
{
    public class EventExchangeCell : MonoBehaviour
    {
        /// <summary>
        /// Holding a button waits 60 frames after the first step, then steps every 200
        /// milliseconds.
        /// </summary>
        private const int waitFrame = 60;
        private const double waitMillSecond = 200;

        [SerializeField]
        private Image itemIcon = default;
        [SerializeField]
        private Text itemNameText = default;
        [SerializeField]
        private Text remainingCountText = default;

        [SerializeField]
        private Image exchangeItemIcon = default;
        [SerializeField]
        private Text priceText = default;
        [SerializeField]
        private Button minusButton = default;
        [SerializeField]
        private Button plusButton = default;
        [SerializeField]
        private Text selectedNumberText = default;

        private EventExchange eventExchange;

        private string itemName;
        private int price;
        private int costType;
        private int productId;
        private int remainingCount;
        private int selectedNum;

        private string selectedStr = "x{0}";

        /// <summary>
        /// Pointer down steps at once through Do. The event is then delayed 60 frames and turned
        /// into a 200 ms interval, which release or leaving the button ends. RepeatUntilDestroy
        /// subscribes again for the next press until the object is destroyed.
        /// </summary>
        private void Start()
        {
            minusButton.OnPointerDownAsObservable()
                .Do(_ => 
                    {
                        NumberCounter(costType, price, productId, false);
                    }).DelayFrame(waitFrame)
                .SelectMany(__ => Observable.Interval(TimeSpan.FromMilliseconds(waitMillSecond))) 
                .TakeUntil(minusButton.OnPointerUpAsObservable())
                .TakeUntil(minusButton.OnPointerExitAsObservable())
                .RepeatUntilDestroy(this.gameObject) 
                .Subscribe(___ => NumberCounter(costType, price, productId, false)) 
                .AddTo(this);

            plusButton.OnPointerDownAsObservable()
                .Do(_ =>
                {
                    NumberCounter(costType, price, productId, true);
                }).DelayFrame(waitFrame)
                .SelectMany(__ => Observable.Interval(TimeSpan.FromMilliseconds(waitMillSecond)))
                .TakeUntil(plusButton.OnPointerUpAsObservable())
                .TakeUntil(plusButton.OnPointerExitAsObservable())
                .RepeatUntilDestroy(this.gameObject)
                .Subscribe(___ => NumberCounter(costType, price, productId,  true))
                .AddTo(this);
        }

        /// <summary>
        /// Plus steps only while selectedNum is below remainingCount, so with 10 remaining an
        /// eleventh press does nothing. Minus stops at 0, which keeps MinusProductInfo from running
        /// on an unselected product. Each step uses the fields set by Initialize.
        /// </summary>
        private void NumberCounter(int type,int cost,int id,bool isPlusFlag)
        {
            if (isPlusFlag)
            {
                if (selectedNum < remainingCount)
                {
                    selectedNum++;
                    selectedNumberText.text = string.Format(selectedStr, selectedNum);
                    eventExchange.PlusProductInfo(costType, price, productId);
                }
            }
            else
            {
                if (selectedNum > 0)
                {
                    selectedNum--;
                    selectedNumberText.text = string.Format(selectedStr, selectedNum);
                    eventExchange.MinusProductInfo(costType, price, productId);
                }
            }
        }

        /// <summary>
        /// selectedNum comes from the row rather than being reset, because the scroll reuses cells
        /// for different rows.
        /// </summary>
        public void Initialize(EventExchange eventExchange,EventExchange.ExchangeData data, Action endAction = null)
        {
            this.eventExchange = eventExchange;

            itemName = data.ItemName;
            itemNameText.text = itemName;

            remainingCount = data.RemainingCount;
            remainingCountText.text = string.Format("残り{0}回まで交換可能", remainingCount);

            price = data.Price;
            priceText.text = price.ToString();
            costType = data.CostType;
            productId = data.ProductId;
            selectedNum = data.SelectedNum;
            selectedNumberText.text = string.Format(selectedStr, selectedNum);

            // The exchange icon is small and signals nothing. The item icon is medium and carries
            // endAction, which the parent counts to mark the first fill done.
            this.eventExchange.SetSprite(data.ExchangeItemId,data.ExchangeItemType,exchangeItemIcon, 
                ItemManager.Instance.GetIconSize(ItemIconSize.Small), null);

            this.eventExchange.SetSprite(data.ItemId, data.ItemType, itemIcon,
                ItemManager.Instance.GetIconSize(ItemIconSize.Medium), endAction);
        }
    }
}
