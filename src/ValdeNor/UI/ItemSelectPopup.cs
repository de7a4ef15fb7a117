/*
 * Lets the user pick up to three items from a list of entries and reports the chosen IDs through a
 * callback after every change. Initialize creates one entry per item, selects the IDs that are
 * already equipped and keeps a copy of that selection. ChangeSelectItem toggles an entry, and
 * Selected turns the other entries with the same effect type on or off. Decide closes the popup
 * and sends 1 through bgp; Close first restores the saved selection, which reports it again, and
 * then closes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;
using UniRx;

namespace ValdeNor.UI
{
    public class ItemSelectPopup : PopupBase
    {
        [SerializeField] private Button decideButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private GameObject itemContentsParent;
        [SerializeField] private ItemContent itemContent;

        /// <summary>選択中のアイテムリスト.</summary>
        private List<ItemContent> selectItemList = new List<ItemContent>();

        /// <summary>編成時の選択済のアイテムリスト.</summary>
        private List<ItemContent> oldSelectItemList = new List<ItemContent>();
        
        /// <summary>生成されたアイテムリスト.</summary>
        private List<ItemContent> boostItemList = new List<ItemContent>();
        /// <summary>
        /// The most entries that can be selected at once; a click past this limit adds nothing but
        /// still re-enables entries with the same effect type and reports the current IDs again.
        /// </summary>
        private const int selectItemLimit = 3;

        private Action<int[]> selectEvent;

        /// <summary>選択中のアイテムリストを返す.</summary>
        public List<ItemContent> SelectItemList
        {
            get { return selectItemList; }
        }

        /// <summary>初期化.</summary>
        /// <param name="itemDataArray">パラメータが上がるアイテムの配列</param>
        /// <param name="selectIDs">現在編成されているアイテムIDセットの配列</param>
        public void Initialize(ItemData[] itemDataArray, int[] selectIDs, Dictionary<int, Sprite> iconDict, Action<int[]> callBack)
        {
            // The scene file joined the two buttons to their handlers.
            decideButton.OnClickAsObservable().Subscribe(OnClickDecide).AddTo(gameObject);
            closeButton.OnClickAsObservable().Subscribe(OnClickClose).AddTo(gameObject);
            for (int i = 0; i < itemDataArray.Length; i++)
            {
                // Each entry is a clone of the itemContent template; iconDict must hold a sprite
                // for every ItemID, or the indexer throws.
                var _item = Instantiate(itemContent, itemContentsParent.transform);
                _item.gameObject.SetActive(true);
                _item.SetItemContent(itemDataArray[i], iconDict[itemDataArray[i].ItemID]);
                _item.OnClickAsObservable().Subscribe(_ => 
                {
                    ChangeSelectItem(_item);
                }).AddTo(gameObject);
                boostItemList.Add(_item);
            }
            // すでに編成中のアイテムは選択済の状態にしておく
            if (selectIDs != null && selectIDs.Length > 0)
            {
                foreach (var selectID in selectIDs)
                {
                    // First throws when a preselected ID has no entry, so selectIDs must only
                    // contain IDs that are in itemDataArray.
                    var content = boostItemList.First(item => (item.ItemData.ItemID == selectID));
                    ChangeSelectItem(content);
                }
            }
            
            // Set after the preselection, so on first use the preselection does not call the
            // callback.
            selectEvent = callBack;
            // 編成時の初期に選択されていたアイテムをリストに保存しておく
            foreach (ItemContent item in selectItemList)
            {
                // Copies the entries rather than the list, so later edits to selectItemList leave
                // this saved selection as it is.
                oldSelectItemList.Add(item);
            }
        }

        /// <summary>
        /// Toggles one entry: a selected entry with the same ItemID is removed, and otherwise the
        /// entry is added unless three are already selected. Example: with IDs 1, 2 and 3 selected,
        /// clicking 2 removes it, while clicking 4 leaves the list as it is.
        /// </summary>
        private void ChangeSelectItem(ItemContent content)
        {
            // true: 選択中にクリックされアイテムが選択解除された場合
            var isRemove = false;
            // 同じアイテムIDのすでに選択済のものがないかチェック
            selectItemList.ToList().ForEach((item) =>
            {
                // The loop runs over a ToList copy because Remove changes selectItemList during
                // the loop.
                var id = item.ItemData.ItemID;
                if (id == content.ItemData.ItemID)
                {
                    selectItemList.Remove(item);
                    isRemove = true;
                    content.ChangeSelectMark(false);
                }
            });

            // 現在選択されているアイテムが3つもしくはクリックされたアイテムが解除された場合
            if (selectItemLimit <= selectItemList.Count || isRemove)
            {
                // The deselect case and the full-list case both pass true, which re-enables
                // entries with the same effect type; a new selection passes false and disables
                // them.
                Selected(content, true);
                return;
            }

            selectItemList.Add(content);
            content.ChangeSelectMark(true);
            Selected(content, false);
        }
        
        private void Selected(ItemContent content, bool removeSelect)
        {
            boostItemList.ForEach((item) =>
            {
                // Only entries in stock, with a different ID and the same effect type, are
                // changed; selecting one item of an effect type disables the other stocked items
                // of that type until it is deselected.
                if (item.ItemData.ItemCount > 0
                    && content.ItemData.ItemID != item.ItemData.ItemID
                    && content.ItemData.ItemEffectType == item.ItemData.ItemEffectType)
                {
                    item.SetInteractable(removeSelect);
                }
            });

            selectEvent?.Invoke(selectItemList.Select(item => item.ItemData.ItemID).ToArray());
        }
        
        private void Cancel()
        {
            // すべて未選択状態にする
            while (selectItemList.Count > 0)
            {
                // Each call finds selectItemList[0] by its ID and removes it, so the loop ends
                // when the list is empty.
                ChangeSelectItem(selectItemList[0]);
            }
            
            // 編成時に選択済だったアイテムに戻す（AddRange()だと選択ボタン表示切り替えが正常に動作しないので回りくどい処理）
            foreach (var content in oldSelectItemList)
            {
                // Each entry is added again through ChangeSelectItem, so its mark, the
                // interactable states and the callback take the same path as a click.
                ChangeSelectItem(content);
            }
        }

        private ItemEffectType GetEffectType(int effectType)
        {
            return (ItemEffectType)effectType;
        }

        private void OnClickDecide(Unit _)
        {
            Close().Subscribe(__ =>
            {
                // Decide sends 1 before completing; the close button only completes, so decide is
                // the only path that sends a value.
                if (bgp != null)
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                }
            }).AddTo(this);
        }

        private void OnClickClose(Unit _)
        {
            Cancel();
            // The saved selection is restored before the close animation starts.
            popAnim.Close().Subscribe(__ =>
            {
                if (bgp != null)
                {
                    bgp.OnCompleted();
                }
            }).AddTo(this);
        }
    }
}
