/*
 * Scene-wide singleton that holds the skill tree's icon sprite arrays, caches loaded drop-item
 * sprites, and maps reward types to localized names. InitSkillTree must run before GetTreeIcon or
 * GetShortcutIcon, or those will index a null array. Release destroys the singleton's object.
 * OnDestroy then empties the sprite cache and nulls it, so loads that finish afterwards still
 * reach their callback but skip caching.
 */
using System.Collections.Generic;
using UnityEngine;
using ValdeNor.LocalizeText;
using ValdeNor.Item;

namespace ValdeNor.SkillTree
{
    public class SkillTreeManager : SingletonMonoBehaviour<SkillTreeManager>
    {
        public bool IsEventCard
        {
            get { return isEventCard; }
            set { isEventCard = value; }
        }

        private Sprite[] treeIcons = null;
        private Sprite[] shortcutIcons = null;
        /// <summary>
        /// Cache key is (item type as int, item ID), so equal IDs of different item types are kept
        /// apart.
        /// </summary>
        private Dictionary<KeyValuePair<int, int>, Sprite> itemSpriteDict = new Dictionary<KeyValuePair<int, int>, Sprite>();

        private bool isEventCard = false;

        public void InitSkillTree(Sprite[] icons, Sprite[] shortcuts)
        {
            treeIcons       = icons;
            shortcutIcons   = shortcuts;
        }

        // ツリーアイコンを取得
        public Sprite GetTreeIcon(SkillTreeItemType skillTreeItemType)
        {
            // Enum value 1 maps to index 0. Values below 1, or past the array length, throw
            // IndexOutOfRangeException.
            return treeIcons[(int)skillTreeItemType - 1];
        }

        // ショートカットアイコンを取得
        public Sprite GetShortcutIcon(SkillTreeItemType skillTreeItemType)
        {
            // Shortcut sprites start at enum value 4, so value 4 maps to index 0 and values below
            // 4 throw.
            return shortcutIcons[(int)skillTreeItemType - 4];
        }

        // ドロップアイテム画像の読み込み
        public void LoadDropImage(int ID, ItemType itemType, System.Action<Sprite> callBack)
        {
            var keyValue = new KeyValuePair<int, int>((int)itemType, ID);
            // A cache hit invokes the callback synchronously, before this method returns.
            if (itemSpriteDict.ContainsKey(keyValue)){
                callBack(itemSpriteDict[keyValue]);
                return;
            }

            ItemManager.Instance.LoadItemSprite(ID, itemType, (sprite) => {
                // Only non-null sprites are cached, so a failed load is retried on the next
                // request while the caller still gets null.
                if (sprite != null){
                    // Rechecks the key because two overlapping requests for the same item can both
                    // miss the cache, and Add would throw on the second.
                    if (itemSpriteDict != null && !itemSpriteDict.ContainsKey(keyValue)){
                        itemSpriteDict.Add(keyValue, sprite);
                    }

                    callBack(sprite);
                }else{
                    callBack(null);
                }
            });
        }

        public string GetRewardTypeName(RewardType rewardType)
        {
            // Reward types without a case below return this empty string.
            string name = string.Empty;

            switch (rewardType)
            {
                case RewardType.Active: name           = LocalizeTextManager.GetText(TextType.SkillTreeReward.Active);          break;
                case RewardType.Stylish: name          = LocalizeTextManager.GetText(TextType.SkillTreeReward.Stylish);         break;
                case RewardType.Elegant: name          = LocalizeTextManager.GetText(TextType.SkillTreeReward.Elegant);         break;
                case RewardType.IllustChange: name     = LocalizeTextManager.GetText(TextType.SkillTreeReward.IllustChange);    break;
                case RewardType.Voice: name            = LocalizeTextManager.GetText(TextType.SkillTreeReward.Voice);           break;
                case RewardType.KillerTrick: name      = LocalizeTextManager.GetText(TextType.SkillTreeReward.KillerTrick);     break;
                case RewardType.CharaStory: name       = LocalizeTextManager.GetText(TextType.SkillTreeReward.CharaStory);      break;
                case RewardType.Costume: name          = LocalizeTextManager.GetText(TextType.SkillTreeReward.Costume);         break;
                case RewardType.Title: name            = LocalizeTextManager.GetText(TextType.SkillTreeReward.Title);           break;
                case RewardType.Icon: name             = LocalizeTextManager.GetText(TextType.SkillTreeReward.Icon);            break;
            }

            return name;
        }

        // スキルツリー解放
        public static void Release()
        {
            // Exists() is checked first, so calling Release when no instance is alive does
            // nothing.
            if (SingletonMonoBehaviour<SkillTreeManager>.Exists()){
                Destroy(SingletonMonoBehaviour<SkillTreeManager>.Instance.gameObject);
            }
        }

        protected override void OnDestroy()
        {
            treeIcons = null;
            itemSpriteDict.Clear();
            // The dictionary is set to null, so a load callback that finishes after destroy skips
            // the cache.
            itemSpriteDict = null;

            base.OnDestroy();
        }
    }
}
