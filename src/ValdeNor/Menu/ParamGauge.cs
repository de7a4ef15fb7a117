/*
 * Stores main values, a fill rate and optional sub values for a gauge, and redraws them only after
 * a change. UpdateValues records the inputs through SetValues, which raises the inherited
 * isChanged flag; that flag becomes needUpdate, and UpdateView then draws the sub text, the fill
 * amount and the base display.
 */
using UnityEngine;
using UnityEngine.UI;
using LocalizeTextManager = ValdeNor.LocalizeText.LocalizeTextManager;
 
namespace ValdeNor.Menu
{
    /// <summary>
    /// 値を元にゲージやテキスト表示を行うクラス
    /// </summary>
    public class ParamGauge : CommonParam
    {
        /// <summary>
        /// テキストを表示するComponent
        /// </summary>
        [SerializeField]
        private Text subValueText;

        /// <summary>
        /// フォーマット
        /// </summary>
        [SerializeField]
        private string subFormat = string.Empty;

        /// <summary>
        /// ゲージ表示
        /// </summary>
        [SerializeField]
        private Image fillRateImage = default;

        /// <summary>
        /// 登録されているFillRate
        /// </summary>
        private float fillRate = 0.0f;

        /// <summary>
        /// 登録されているサブ値
        /// </summary>
        private int[] subValues;

        /// <summary>
        /// リミット表記を表示するかどうか
        /// </summary>
        private bool isShowSubLimit;

        /// <summary>
        /// サブ値リミット表示のテキスト
        /// </summary>
        [SerializeField]
        private string limitSubText;

        /// <summary>
        /// 値の更新
        /// </summary>
        /// <param name="mainValues"></param>
        public void UpdateValues(int[] mainValues,float fillRate, int[] subValues = null, bool isShowLimit = false, bool isShowSubLimit = false)
        {
            SetValues(mainValues,fillRate, subValues, isShowLimit, isShowSubLimit);
            // needUpdate takes the change flag that SetValues has just merged in.
            needUpdate = isChanged;
        }

        /// <summary>
        /// モロモロの値を設定
        /// いただいた値をフィールドに保持させるだけであり反映はしない
        /// </summary>
        /// <param name="mainValues"></param>
        /// <param name="fillRate"></param>
        protected void SetValues(int[] mainValues,float fillRate, int[] subValues, bool isShowLimit = false, bool isShowSubLimit = false)
        {
            // This local flag covers only the fill rate and sub values; the base overload below
            // tracks the main values itself, and this result is ORed into the inherited field.
            bool isChanged = false;

            SetValues(mainValues, isShowLimit);
            // サブ表示をするかどうか
            this.isShowSubLimit = isShowSubLimit;

            // Exact float comparison, so any difference, however small, counts as a change.
            if (this.fillRate != fillRate)
                isChanged = true;
            this.fillRate = fillRate;

            // A null sub array leaves the previously stored sub values untouched, and only the
            // fill rate change is merged in.
            if (subValues == null)
            {
                this.isChanged |= isChanged;
                return;
            }

            // With no stored array or a different length, the new array replaces the stored one
            // outright, e.g. {3,5} then {3,5,0}; the caller's array itself is kept, not a copy.
            if (this.subValues == null || this.subValues.Length != subValues.Length)
            {
                this.subValues = subValues;
                isChanged = true;
            }
            else
            {
                // With equal lengths, the loop compares element by element and stops at the first
                // difference, e.g. stored {3,5} against new {3,6} differs at index 1.
                for (int i = 0; i < subValues.Length; i++)
                {
                    if (this.subValues[i] != subValues[i])
                    {
                        isChanged = true;
                        break;
                    }
                }
                if (isChanged)
                    this.subValues = subValues;
            }

            this.isChanged |= isChanged;
        }

        /// <summary>
        /// ViewによるRefresh処理
        /// </summary>
        protected override void UpdateView()
        {
            // Sub values are formatted with subFormat first; when isShowSubLimit is set,
            // limitSubText overwrites that text because it runs last.
            UpdateView(subValueText, subValues, subFormat);
            fillRateImage.fillAmount = fillRate;
            base.UpdateView();
            
            if(isShowSubLimit)
            {
                SetSubText(limitSubText);
            } 
        }


        /// <summary>
        /// サブ値変更
        /// </summary>
        /// <param name="updateText"></param>
        private void SetSubText(string updateText)
        {
            subValueText.text = updateText;
        }
    }
}
