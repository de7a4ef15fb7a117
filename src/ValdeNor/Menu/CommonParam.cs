/*
 * Shows an array of integers in a Text by putting them into a format string, and holds back
 * redraws until the values actually change. UpdateValues compares the new array with the stored
 * one and sets needUpdate. A per-frame observer started in Start redraws when that flag becomes
 * true, and OnEnable redraws directly. UpdateView clears both flags, so an identical update causes
 * no redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace ValdeNor.Menu
{
    public class CommonParam : MonoBehaviour
    {
        [SerializeField] private Text currentValueText;
        [SerializeField] protected string format;
        [SerializeField] private string limitText;
        
        /// <summary>
        /// The caller's array is stored by reference when a change is found.
        /// </summary>
        protected int[] mainValues;
        /// <summary>
        /// Builds up across calls and is cleared only by UpdateView.
        /// </summary>
        protected bool isChanged;
        protected bool needUpdate;
        private bool isShowLimit;

        #region Monobehaviour functions

        private void OnEnable()
        {
            UpdateView();
        }

        #endregion

        /// <summary>パラメータを更新する.</summary>
        public void UpdateValues(int[] mainValues, bool isShowLimit = false)
        {
            // needUpdate takes the built-up isChanged, so a change followed by an identical update
            // still redraws.
            SetValues(mainValues, isShowLimit);
            
            // 更新を貯めるようにする
            needUpdate = isChanged;
        }

        protected void SetValues(int[] mainValues, bool isShowLimit = false)
        {
            this.isShowLimit = isShowLimit;
            var isChange = false;
            
            // The first call or a change of length counts as a change without comparing elements;
            // the new array must not be null, since its Length is read.
            if (this.mainValues== null || this.mainValues.Length != mainValues.Length)
            {
                this.mainValues = mainValues;
                isChange = true;
            }
            else
            {
                // Stops at the first element that differs; for example [5,3] against [5,4] is
                // caught at index 1.
                for (int i = 0; i < mainValues.Length; i++)
                {
                    if (this.mainValues[i] != mainValues[i])
                    {
                        isChange = true;
                        break;
                    }
                }

                if (isChange)
                {
                    this.mainValues = mainValues;
                }
            }

            // OR-ed in, so a change that has not been redrawn yet survives a later call that finds
            // none.
            isChanged |= isChange;
        }

        protected virtual void UpdateView()
        {
            UpdateView(currentValueText, mainValues, format);
            
            isChanged = false;
            needUpdate = false;

            if (isShowLimit)
            {
                // Runs after the values are drawn and writes over them in the same Text.
                SetLimitText(currentValueText, limitText);
            }
        }

        protected void UpdateView(Text targetText, int[] values, string format)
        {
            if (targetText == null)
            {
                return;
            }
            
            if (values == null)
            {
                targetText.gameObject.SetActive(false);
                return;
            }
            targetText.gameObject.SetActive(true);

            // With no format only the first value is shown, so the array needs at least one
            // element here.
            if (string.IsNullOrEmpty(format))
            {
                SetText(targetText, values[0].ToString());
                return;
            }

            var strValue = format;
            // Placeholders are replaced by index; for example the format "{0}/{1}" with [5,10]
            // gives "5/10". A placeholder with no matching value stays as written.
            for (int i = 0; i < values.Length; i++)
            {
                strValue = strValue.Replace("{" + i.ToString() + "}", values[i].ToString());
            }
            SetText(targetText, strValue);
        }

        protected virtual void SetText(Text targetText, string updateText)
        {
            targetText.text = updateText;
        }

        protected virtual void SetLimitText(Text targetText, string limitText)
        {
            targetText.text = limitText;
        }

        /// <summary>
        /// ObserveEveryValueChanged checks needUpdate every frame and emits when it changes. Only
        /// changes to true pass the filter, and UpdateView sets the flag back to false so that the
        /// next change can fire again.
        /// </summary>
        protected void Start()
        {
            // 毎フレーム実行
            this.ObserveEveryValueChanged(_ => needUpdate)
                .Where(f => f)
                .Subscribe(_ =>
                {
                    UpdateView();
                });
        }
    }
}
