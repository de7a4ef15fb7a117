/*
 * Fills a card tile's UI from a CardData and toggles its marks and information panels. SetCardData
 * stores the data and the caller's index, forwards the card image to CardSetting and writes each
 * status text that is assigned, so a tile prefab can carry any subset of them.
 * SetDisplayInformation then activates the one panel of cardDisplayInformations whose index equals
 * the enum's numeric value. Later calls update single parts (status numbers, skill tree rate,
 * marks, card art) and leave the stored CardData as it was.
 */
using VELBEVEX.Network;
using ValdeNor.Card;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    /// <summary>
    /// カードの情報を設定する
    /// </summary>
    public class CardInfoSetting : MonoBehaviour
    {
        /// <summary>
        ///　カード
        /// </summary>
        [SerializeField]
        private CardSetting cardSetting;

        /// <summary>
        /// 活力(ステータス)
        /// </summary>
        [SerializeField]
        private Text active;

        /// <summary>
        /// 魅力(ステータス)
        /// </summary>
        [SerializeField]
        private Text stylish;

        /// <summary>
        /// 知性(ステータス)
        /// </summary>
        [SerializeField]
        private Text elegant;

        /// <summary>
        /// レベル(ステータス)
        /// </summary>
        [SerializeField]
        private Text level;

        /// <summary>
        /// 限界突破数(ステータス)
        /// </summary>
        [SerializeField]
        private Text breakthroughLimit;

        /// <summary>
        /// スキルツリー解放率(ステータス)
        /// </summary>
        [SerializeField]
        private Text skillTreeRate;

        /// <summary>
        /// センタースキル(センタースキル)
        /// </summary>
        [SerializeField]
        private Text centerSkill;

        /// <summary>
        /// カードの表示情報一覧
        /// </summary>
        [SerializeField]
        private GameObject[] cardDisplayInformations;

        /// <summary>
        /// 選択マーク
        /// </summary>
        [SerializeField]
        private GameObject selectMark;

        /// <summary>
        /// チーミングマーク
        /// </summary>
        [SerializeField]
        private GameObject teamingMark;

        /// <summary>
        /// カードのデータ
        /// </summary>
        public CardData CardData { get; private set; }

        /// <summary>
        /// Index passed by the caller of SetCardData, 0 by default; this class only stores it.
        /// </summary>
        public int ObtainedNewIndex { get; private set; }

        /// <summary>
        /// カードのデータをセット
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tapAction"></param>
        /// <param name="info"></param>
        /// <param name="isDisabledColor"></param>
        /// <param name="index"></param>
        public void SetCardData(CardData data, System.Action<CardData> tapAction = null, DisplayInformation info = DisplayInformation.Parameter, bool isDisabledColor = false, int index = 0)
        {
            CardData = data;
            ObtainedNewIndex = index;
            // Every UI reference in this method is null-checked, so a prefab may leave out the
            // card image or any status text.
            if (cardSetting != null)
            {
                cardSetting.SetCard(data, tapAction, isDisabledColor);
            }

            if (active != null)
            {
                active.text = data.Active.ToString();
            }
            if (stylish != null)
            {
                stylish.text = data.Stylish.ToString();
            }
            if (elegant != null)
            {
                elegant.text = data.Elegant.ToString();
            }
            if (level != null)
            {
                level.text = data.CardLevel.ToString();
            }
            if (breakthroughLimit != null)
            {
                // Shown over a fixed 4, so a value of 2 becomes "2/4".
                breakthroughLimit.text = string.Format("{0}/4", data.BreakthroughLimit);
            }
            if (skillTreeRate != null)
            {
                skillTreeRate.text = string.Format("{0}%", data.SkillTreeOpenRate);
            }
            if (centerSkill != null)
            {
                centerSkill.text = data.CenterSkillName;
            }

            // Runs on every call, so the visible panel is reset each time data is set, to the
            // Parameter panel unless the caller chooses another.
            SetDisplayInformation(info);
        }

        /// <summary>
        /// カードステータスの情報一覧の表示切り替え
        /// </summary>
        /// <param name="info">表示する情報</param>
        public void SetDisplayInformation(DisplayInformation info)
        {
            // 現在選択した情報タイプの情報オブジェクトをアクティブに、それ以外を非アクティブにする
            for (var i = 0; i < cardDisplayInformations.Length; i++)
            {
                // With three panels and an enum value of 1, panel 1 turns on and panels 0 and 2
                // turn off; a value past the array's end leaves every panel off.
                if ((int)info == i)
                {
                    cardDisplayInformations[i].SetActive(true);
                }
                else
                {
                    cardDisplayInformations[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// インスペクタで絵差し替えされたデータを再取得できるように更新
        /// </summary>
        /// <param name="cardID"></param>
        public void UpdateCardResourceData(int cardID)
        {
            if (cardSetting != null)
            {
                // Only the card image is refreshed from CardManager; the status texts and the
                // stored CardData keep their earlier values.
                cardSetting.SetCard(CardManager.Instance.GetCardData(cardID));
            }
        }
        /// <summary>
        /// 選択マークのアクティブ表示切替
        /// </summary>
        /// <param name="isActive"></param>
        public void ChangeSelectMark(bool isActive)
        {
            // Unlike the status texts, the two marks are used without a null check, so both must
            // be assigned on the prefab.
            selectMark.SetActive(isActive);
        }

        /// <summary>
        /// チーミングマークのアクティブ表示切替
        /// </summary>
        /// <param name="isActive"></param>
        public void ChangeTeamingMark(bool isActive)
        {
            teamingMark.SetActive(isActive);
        }

        /// <summary>
        /// Rewrites only the three status numbers, leaving level, limit, rate and the stored
        /// CardData untouched.
        /// </summary>
        public void UpdateStatus(int active, int stylish, int elegant)
        {
            if (this.active != null)
            {
                this.active.text = active.ToString();
            }
            if (this.stylish != null)
            {
                this.stylish.text = stylish.ToString();
            }
            if (this.elegant != null)
            {
                this.elegant.text = elegant.ToString();
            }
        }

        /// <summary>
        /// スキルツリーの解放率の更新
        /// </summary>
        public void UpdateSkillTreeRate(int rate)
        {
            if (skillTreeRate != null)
            {
                // Uses the same "N%" format as SetCardData.
                skillTreeRate.text = string.Format("{0}%", rate);
            }
        }

        private void OnDestroy()
        {
            // Drops the card reference when the tile is destroyed.
            CardData = null;
        }
    }
}
