using UniRx;
using UnityEngine;
using ValdeNor.Item;

namespace ValdeNor.Menu
{
    /// <summary>
    /// 所持アイテム一覧 (Scenes.ItemList): every item held, with its icon, name and count.
    /// </summary>
    public class ItemList : MenuChildScene
    {
        [SerializeField] private ItemContent itemContentPrefab;
        [SerializeField] private Transform itemContentParent;

        /// <summary>The items held come with the user's info; the screen is ready once they are laid out.</summary>
        public override void Init(System.Action initEndEvent = null)
        {
            new VELBEVEX.Network.UserInfo().OnRequestAsObservable<VELBEVEX.Network.UserInfo>().Subscribe(nwData =>
            {
                foreach (var item in nwData.ResponseData.ItemList)
                {
                    Instantiate(itemContentPrefab, itemContentParent).SetItemContent(new ItemData(item), Vector2.zero);
                }
                base.Init(initEndEvent);
            }).AddTo(this);
        }
    }
}
