/*
 * Keeps the in-memory list of the player's cards as CardData objects. InitSet builds the list from
 * the server array, and the Add and Update methods extend or patch it. GetCardData returns fresh
 * copies, while GetCharacterCardDatas and GetHighParamCardDatas hand out the list's own objects.
 * Every Update method edits the object found by GetRefCardData. Card art is loaded asynchronously
 * from asset bundles and written back into each card's shared IllustData so later displays can
 * reuse it; RemoveAllResourceData empties those caches again.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using ValdeNor.Team;

namespace ValdeNor.Card
{
    /// <summary>
    /// カードデータを扱うクラス
    /// </summary>
    public class CardManager : SingletonMonoBehaviour<CardManager>
    {
        private List<CardData> cardList = new List<CardData>();

        #region Getter

        /// <summary>
        /// Returns a new CardData on each call. A found card is copied with SetCardData, so the
        /// copy shares the listed card's IllustData. A missing ID only logs and returns a CardData
        /// with default values and a null IllustData.
        /// </summary>
        public CardData GetCardData(int cardID)
        {
            var cardData = new CardData();
            var source = cardList.Find(x => x.CardID == cardID);
            if (source == null)
            {
                Debug.LogErrorFormat("見つかりませんでした  {0}", cardID);
            }
            else
            {
                cardData.SetCardData(source);
            }

            return cardData;
        }

        /// <summary>
        /// キャラごとのカードデータを取得
        /// </summary>
        public CardData[] GetCharacterCardDatas(CommonEnums.CharacterID characterID)
        {
            var cardDatas = new List<CardData>();
            // The array holds the listed objects themselves, not copies, so changes made through
            // it reach the master list. An ID with no cards gives an empty array.
            cardDatas = cardList.FindAll(x => x.CharacterID == (int)characterID);
            if (cardDatas == null)
            {
                Debug.LogErrorFormat("見つかりませんでした  {0}", characterID);
            }

            return cardDatas.ToArray();
        }

        /// <summary>
        /// 参照渡し
        /// ステータス変化の対象なのでここだけに
        /// </summary>
        private CardData GetRefCardData(int cardID)
        {
            // Returns the listed object itself so the Update methods can modify it in place. On a
            // miss it logs and returns null, so callers here must pass an ID that is in the list,
            // or their chained call throws NullReferenceException.
            CardData cardData = cardList.Find(x => x.CardID == cardID);
            if (cardData == null)
            {
                Debug.LogErrorFormat("見つかりませんでした  {0}", cardID);
            }

            return cardData;
        }

        /// <summary>
        /// パラメータの高いカード情報を上限のものから取得する
        /// </summary>
        /// <param name="count">取りたいカード数</param>
        /// <returns>カードデータの配列</returns>
        public CardData[] GetHighParamCardDatas(int count)
        {
            // Sorts a copy so cardList keeps its order. The comparer sorts by descending total:
            // for totals 300 and 450, 450 - 300 > 0 puts the 450 card first. List.Sort is not
            // stable, so equal totals may come back in any order.
            var array = new List<CardData>(cardList);
            array.Sort((a, b) => b.GetAllParams() - a.GetAllParams());
            // Clamps to the list size: asking for 5 when 3 cards exist returns 3 entries, each a
            // listed object rather than a copy.
            count = Math.Min(count, array.Count);
            var retCards = new CardData[count];
            for (var i = 0; i < count; i++)
            {
                retCards[i] = array[i];
            }
            return retCards;
        }

        #endregion

        #region Setter

        public void InitSet(VELBEVEX.Network.Common.CardData[] data)
        {
            // cardList is null only after OnDestroy has run.
            if (cardList == null)
            {
                cardList = new List<CardData>();
            }
            else
            {
                for (var i = 0; i < cardList.Count; i++)
                {
                    cardList[i] = null;
                }
                cardList.Clear();
            }

            for (var i = 0; i < data.Length; i++)
            {
                var card = new CardData();
                card.SetCardData(data[i]);
                cardList.Add(card);
            }
        }

        public void AddCardData(VELBEVEX.Network.Common.CardData data)
        {
            var card = new CardData();
            card.SetCardData(data);
            // Inserting at index 0 puts the newest card first in the list and in later Find
            // results.
            cardList.Insert(0, card);
        }

        /// <summary>
        /// 指定したカードの再設定
        /// </summary>
        public void UpdateCardData(int cardID, VELBEVEX.Network.Common.CardData data)
        {
            // Reapplies server values to the listed card. Its IllustData is kept, so cached
            // sprites survive the refresh.
            GetRefCardData(cardID).SetCardData(data);
        }

        /// <summary>
        /// 指定したカードの解放したスキルツリー情報を再設定
        /// </summary>
        public void UpdateSkillTreeData(
            int cardID, VELBEVEX.Network.CardSkillTreeOpen.ResponseBody.BasicData.CardResultData data)
        {
            GetRefCardData(cardID).UpdateSkillTreeData(data);
        }

        /// <summary>
        /// 指定したカードの解放したスキルツリー情報を再設定
        /// </summary>
        public void UpdateSkillTreeData(
            int cardID, VELBEVEX.Network.CardSkillTreeBulkOpen.ResponseBody.BasicData.CardResultData data)
        {
            GetRefCardData(cardID).UpdateSkillTreeData(data);
        }

        /// <summary>
        /// 指定したカードのスキルツリー解放に必要な割合を再設定
        /// </summary>
        public void UpdateSkillTreeOpenRate(
            int cardID, VELBEVEX.Network.CardSkillTreeOpen.ResponseBody.BasicData data)
        {
            GetRefCardData(cardID).UpdateSkillTreeOpenRate(data);
        }

        /// <summary>
        /// 指定したカードのスキルツリー解放に必要な割合を再設定
        /// </summary>
        public void UpdateSkillTreeOpenRate(
            int cardID, VELBEVEX.Network.CardSkillTreeBulkOpen.ResponseBody.BasicData data)
        {
            GetRefCardData(cardID).UpdateSkillTreeOpenRate(data);
        }

        /// <summary>
        /// 指定したカードの衣装変更
        /// </summary>
        public void GetIllustChanged(int cardID)
        {
            GetRefCardData(cardID).GetIllustChanged();
        }

        /// <summary>
        /// 指定したカードのパラメータを更新
        /// </summary>
        public void UpdateCardStatus(
            int cardID, int level, int exp, int needExp,
            int active, int stylish, int elegant)
        {
            GetRefCardData(cardID).UpdateLevelUp(level, exp, needExp, active, stylish, elegant);
        }

        public void UpdateCardExp(int cardID, int afterExp)
        {
            GetRefCardData(cardID).UpdateCardExp(afterExp);
        }

        #endregion

        #region Load Resource

        /// <summary>
        /// 指定したカードのカード画像情報を取得
        /// </summary>
        public Sprite GetCardResourcesSprite(int cardID, bool isChanged, CardSizeType sizeType)
        {
            return GetCardData(cardID).IllustData.GetCardSprite(sizeType);
        }

        public void GetCardResourceData(
            int cardId, 
            CardResourceType resType,
            bool isChanged,
            Action<CardResourceData> callBack)
        {
            // Bundle and asset names both come from AssetPath for the size group, card and
            // costume. The error handler calls ignore(), and any error reaching Subscribe becomes
            // a null callback, so callers only need a null check.
            VELBEVEX.AssetBundle.AssetLoader
                .LoadAsObservable<CardResourceData>(
                    AssetPath.CardBundleName(resType, cardId, isChanged),
                    AssetPath.CardName(resType, cardId, isChanged),
                    true,
                    (ex, retry, critical, ignore) =>
                    {
                        // Nullにしてあげれば問題ない
                        ignore();
                    })
                .Subscribe(
                    data =>
                    {
                        if (data != null)
                        {
                            // Instantiate clones the loaded asset, so the caller owns a separate
                            // instance it can Release without touching the loaded original.
                            var card = Instantiate(data);
                            callBack(card);
                        }
                        else
                        {
                            callBack(null);
                        }
                    },
                    error =>
                    {
                        callBack(null);
                    })
                .AddTo(this);
        }

        public void GetLargeCardData(
            int cardId, 
            CardResourceType resType,
            bool isChanged,
            Action<Sprite> callBack)
        {
            // Same loading path as GetCardResourceData, but for one Sprite addressed by bundle
            // name only. The sprite is passed on without Instantiate and is not stored by the
            // manager.
            VELBEVEX.AssetBundle.AssetLoader
                .LoadAsObservable<Sprite>(
                    AssetPath.CardBundleName(resType, cardId, isChanged),
                    true,
                    (ex, retry, critical, ignore) =>
                    {
                        // Nullにしてあげれば問題ない
                        ignore();
                    })
                .Subscribe(
                    data =>
                    {
                        if (data != null)
                        {
                            var sprite = data;
                            callBack(sprite);
                        }
                        else
                        {
                            callBack(null);
                        }
                    },
                    error =>
                    {
                        callBack(null);
                    })
                .AddTo(this);
        }

        public void SetCardIllustData(int cardID, CardResourceData data)
        {
            // Copies sprite references into the listed card's existing container and marks it
            // cached. Copies taken by GetCardData share that container and see the sprites too.
            GetRefCardData(cardID).SetIllustData(data);
        }

        #endregion

        public CardResourceData[] GetAllResourceData()
        {
            var retList = new List<CardResourceData>();
            foreach (var data in cardList)
            {
                if (data.IllustData != null && data.IllustData.IsCached)
                    retList.Add(data.IllustData);
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Release empties each container and clears IsCached, but the cards keep the now-empty
        /// objects, so the next display loads again. Setting the array slot to null only affects
        /// the local array.
        /// </summary>
        public void RemoveAllResourceData()
        {
            var resources = GetAllResourceData();
            for (var i = 0; i < resources.Length; i++)
            {
                resources[i].Release();
                resources[i] = null;
            }
        }

        public static CardResourceType GetResourceType(CardSizeType type)
        {
            // S, M and L are read from a CardResourceData, and L1, L2 and LL from a single large
            // Sprite. Cutin and any other value fall through to Default.
            switch (type)
            {
                case CardSizeType.S:
                case CardSizeType.M:
                case CardSizeType.L:
                    return CardResourceType.Default;
                case CardSizeType.L1:
                case CardSizeType.L2:
                case CardSizeType.LL:
                    return CardResourceType.Large;
                default:
                    return CardResourceType.Default;
            }
        }

        /// <summary>
        /// InitSet builds a new list if it is called after this.
        /// </summary>
        protected override void OnDestroy()
        {
            for (int i = 0; i < cardList.Count; i++)
            {
                cardList[i] = null;
            }
            cardList.Clear();
            cardList = null;
            base.OnDestroy();
        }
    }
}
