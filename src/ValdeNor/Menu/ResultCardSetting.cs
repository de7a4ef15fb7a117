/*
 * Shows one card in the result screen: its name, level, experience gauge and parameter texts. It
 * also animates the gauge filling across the levels gained in battle. OnCardEXPAnim advances the
 * gauge once per frame until the target level and experience are reached, or until
 * IsCardEXPAnimEnd is set from outside. When the animation ends, the final level, parameters and
 * fill are written. LevelUp updates the level and parameter texts at each level passed.
 */
using DG.Tweening;
using ValdeNor.Card;
using ValdeNor.User;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    /// <summary> リザルトで表示するカード設定 </summary>
    public class ResultCardSetting : MonoBehaviour
    {
        /// <summary> カード名 </summary>
        [SerializeField]
        private Text cardName;
        /// <summary> レベル </summary>
        [SerializeField]
        private Text level;
        /// <summary> 経験値のゲージ </summary>
        [SerializeField]
        private Image progress;
        /// <summary> パラメーター </summary>
        [SerializeField]
        private Text[] parameters;

        /// <summary> カード設定 </summary>
        [SerializeField]
        private CardSetting cardSetting;

        /// <summary> カードの経験値演出が終了したらtrue </summary>
        private bool isCardEXPAnimEnd = false;

        /// <summary> レベル演出が終わったらtrue </summary>
        public bool IsCardEXPAnimEnd
        {
            // Setting this to true from outside ends the running OnCardEXPAnim on its next frame
            // and jumps the card to its final values.
            get { return isCardEXPAnimEnd; }
            set { isCardEXPAnimEnd = value; }
        }


        /// <summary> リザルトデータ設定 </summary>
        /// <param name="cardData">カードデータ</param>
        public void SetCardData(CardData cardData)
        {
            // The scene held a text a parameter (active, stylish, elegant).
            if (parameters.Length == 0) parameters = new[] { Instantiate(level, transform), Instantiate(level, transform), Instantiate(level, transform) };
            cardName.text = cardData.CardName;
            level.text = cardData.CardLevel.ToString();
            // The card's Exp value is used directly as the fill. Unity clamps fillAmount to the
            // range 0 to 1.
            progress.fillAmount = (float)cardData.Exp;

            var param = cardData.GetCurrentParams();
            for (int i = 0; i < param.Length; i++)
            {
                // Each parameter value goes into the text of the same index, so there must be at
                // least as many texts as values.
                parameters[i].text = param[i].ToString();
            }

            cardSetting.SetCard(cardData, null, false);
        }

        /// <summary> カードの経験値演出 </summary>
        /// <param name="beforeLevel">加算前のレベル</param>
        /// <param name="afterLevel">加算後のレベル</param>
        /// <param name="beforeEXP">加算前の経験値</param>
        /// <param name="afterExp">加算後の経験値</param>
        /// <param name="levelTable">カードレベルテーブル</param>
        public void OnCardEXPAnim(int beforeLevel, int afterLevel, int beforeEXP, int afterExp, List<CardTableData> levelTable)
        {
            // levelupCount is both the number of levels gained so far and the index into
            // levelTable. Entry 0 therefore belongs to the starting level.
            int levelupCount = 0;
            float current = beforeEXP;

            // TakeWhile checks the flag on each frame. Once the flag is true, the stream
            // completes, and the completion handler writes the final state.
            this.UpdateAsObservable().TakeWhile(_ => !isCardEXPAnimEnd).Subscribe(_ =>
            {
                // The animation ends only when the level has reached afterLevel and the gauge has
                // reached afterExp. Raising the flag ends the stream on the next frame.
                if (beforeLevel + levelupCount >= afterLevel && current >= (float)afterExp)
                {
                    // 経験値を加算しきったらtrue
                    isCardEXPAnimEnd = true;
                    return;
                }


                // Each frame adds unscaled delta time times the level's required experience, so a
                // full bar takes about one second. For a requirement of 200 at 0.016 s per frame,
                // that is +3.2 per frame and a fill of 3.2 / 200 = 0.016.
                current += Time.unscaledDeltaTime * levelTable[levelupCount].Exp;
                progress.fillAmount = current / levelTable[levelupCount].Exp;

                // レベルアップ中かつ、経験値がレベルアップ必要経験値を超えたら
                if (current > levelTable[levelupCount].Exp
                    && beforeLevel + levelupCount < afterLevel)
                {
                    // レベルアップ
                    ++levelupCount;

                    // レベルアッブ演出
                    progress.fillAmount = current = 0;
                    // The level-up shows the new level with that table entry's Active, Stylish and
                    // Elegant values, after the gauge is reset to 0 above.
                    LevelUp(beforeLevel + levelupCount, new int[]
                    {
                        levelTable[levelupCount].Active,levelTable[levelupCount].Stylish,levelTable[levelupCount].Elegant
                    });
                }
            }, () => 
            {
            // 最後にレベルアップしてたらレベルアップ
            LevelUp(afterLevel, new int[]
                   {
                       levelTable[levelTable.Count-1].Active,levelTable[levelTable.Count-1].Stylish,levelTable[levelTable.Count-1].Elegant
                   });
                // The final fill uses the last table entry. For afterExp 150 and a requirement of
                // 200, the fill is 0.75.
                progress.fillAmount = (float)afterExp / (float)levelTable[levelTable.Count - 1].Exp;
            }
            ).AddTo(this);
        }

        /// <summary> カードのレベルアップ演出 </summary>
        /// <param name="level">レベル</param>
        /// <param name="parameters">カードパラメーター</param>
        public void LevelUp(int level, int[] parameters)
        {
            // this.level and this.parameters are the UI fields, which the parameters of the same
            // names hide.
            this.level.text = level.ToString();
            // The loop covers the values passed in, so the card must have at least that many
            // parameter texts.
            for (int i = 0; i < parameters.Length; i++)
            {
                this.parameters[i].text = parameters[i].ToString();
            }
        }
    }
}
