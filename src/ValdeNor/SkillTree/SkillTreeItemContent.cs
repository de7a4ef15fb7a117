/*
 * Drives one item cell in the skill tree UI: the owned count, the needed count, and an icon that
 * is created on demand under a parent transform. The needed count picks the text colour. When
 * nothing is needed and neither flag is set, the cell is drawn at half alpha. Call SetSprite
 * before SetItemNeedCount if the icon should share the faded alpha, because SetContentAlpha only
 * touches an icon that already exists.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;

namespace ValdeNor.SkillTree
{
    public class SkillTreeItemContent : MonoBehaviour
    {
        [SerializeField] private Text        itemCount       = null;      // 所持数
        [SerializeField] private Text        itemNeedCount   = null;      // 必要数
        [SerializeField] private Transform   itemIconParent  = null;      // アイテムアイコン
        [SerializeField] private Image       bgImage         = null;

        public int                  NeedCount           => needCount;
        public bool                 IsNotEnough         => isNotEnough;
        public bool                 IsRainbowExchange   => isRainbowExchange;
        public ItemData             ItemData            { get; set; } = null;

        private ItemImage   itemIcon = null;            // アイテム画像管理クラス

        private int     needCount           = 0;        // アイテムの必要数
        private bool    isNotEnough         = false;    // アイテムの所持数が足りているか
        private bool    isRainbowExchange   = false;    // レインボーメダルの交換か

        public void SetItemContent(ItemData data)
        {
            // Stores a new ItemData built from the argument instead of keeping the caller's
            // reference.
            ItemData = new ItemData(data);

            if (itemCount != null){
                itemCount.text = data.ItemCount.ToString();
            }
        }

        // アイテム画像のセット
        // size = new Vector2(0, 0) ・・ 親にsize調整
        public void SetSprite(int itemID, Sprite iconSprite, Vector2 size = new Vector2())
        {
            // The icon is reused when the item ID matches. A different ID destroys the old icon
            // object and builds a fresh one, so there is at most one icon per cell.
            if (itemIcon == null){
                itemIcon = ItemManager.Instance.CreateItemImageObject(itemIconParent, size);
            }
            else if (itemIcon.ItemID != itemID){
                Destroy(itemIcon.gameObject);
                itemIcon = null;
                itemIcon = ItemManager.Instance.CreateItemImageObject(itemIconParent, size);
            }

            // For example, with a parent sizeDelta of (100,100) and the default size, the icon
            // becomes 100×100.
            if (size.x == 0 && size.y == 0){
                itemIcon.GetComponent<RectTransform>().sizeDelta = itemIconParent.GetComponent<RectTransform>().sizeDelta;
            }

            itemIcon.SetData(itemID, false, iconSprite);
        }

        public void SetItemNeedCount(int needCount, bool isNotEnough = false, bool isRainbowExchange = false)
        {
            this.needCount          = needCount;
            this.isNotEnough        = isNotEnough;
            this.isRainbowExchange  = isRainbowExchange;

            if (itemNeedCount != null){
                itemNeedCount.text = needCount.ToString();
                // Colour priority is "not enough" first, then "rainbow exchange", then white.
                // Setting a new Color also resets alpha to 1, and SetContentAlpha on the last line
                // then sets the final alpha.
                if(isNotEnough){
                    itemNeedCount.color = new Color(1f, 0.5372549f, 0.7176471f, 1f);
                }
                else if(isRainbowExchange){
                    itemNeedCount.color = new Color(0.2901961f, 0.89411765f, 0.8039216f, 1f);
                }
                else{
                    itemNeedCount.color = Color.white;
                }
            }

            // For example, needCount 0 with both flags false gives alpha 0.5. needCount 3, or
            // either flag set, gives alpha 1.
            SetContentAlpha(needCount == 0 && !isNotEnough && !isRainbowExchange);
        }

        // 足りている・足りていないの
        // アイテム画像表示のアルファ管理
        public void SetContentAlpha(bool isAlpha)
        {
            // Only the alpha channel changes; each element keeps its current RGB.
            var alpha = isAlpha ? .5f : 1f;

            if (bgImage != null){
                bgImage.color = new Color(bgImage.color.r, bgImage.color.g, bgImage.color.b, alpha);
            }

            if (itemNeedCount != null){
                itemNeedCount.color = new Color(itemNeedCount.color.r, itemNeedCount.color.g, itemNeedCount.color.b, alpha);
            }

            if (itemIcon != null){
                itemIcon.SetSpriteColorAlpha(alpha);
            }
        }
    }
}
