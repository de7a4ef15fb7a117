/*
 * Popup that edits the timing value one step at a time through slow and fast buttons, which react
 * to click, long press and drag. Each step is clamped to -30..30. It can also show a measured
 * result. Cancel, Back and Play each wait for the close animation, then emit their own
 * TimingAdjustmentTapType and complete the result stream, so a subscriber receives a single
 * choice.
 */
namespace ValdeNor.UI
{
    using Common;
    using ValdeNor.User;
    using System;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class TimingAdjustmentPopup : PopupBaseCustom<TimingAdjustmentTapType>
    {
        /// <summary>調整値</summary>
        public int CurrentTiming { get; private set; }

        [SerializeField]
        private Button cancelButton;

        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button playButton;

        [SerializeField]
        private Game.UIEventTrigger.UIEventTrigger slowButton;
        
        [SerializeField]
        private Game.UIEventTrigger.UIEventTrigger fastButton;

        [SerializeField]
        private Text timingText;

        [SerializeField]
        private GameObject resultObj;

        [SerializeField]
        private Text resultText;

        /// <summary>
        /// 設定可能な調整値の上限
        /// </summary>
        private const int timingValueLimit = 30;

        /// <summary>
        /// 調整値と結果の表示を設定
        /// </summary>
        /// <returns></returns>
        public TimingAdjustmentPopup Initialize(int currentTiming, int resultTiming = 0, bool isResult = false)
        {
            // The result is shown as given. It turns red when it lies outside -30..30, for example
            // 31 or -31, and light grey otherwise, matching the editing limit.
            if (isResult)
            {
                resultObj.SetActive(true);

                resultText.text =  resultTiming.ToString();
                Debug.Log(resultTiming);
                
                if (resultTiming < -30 || 30 < resultTiming)
                {
                    resultText.color = new Color(0.8627451f, 0.19607843f, 0.19607843f);
                }
                else
                {
                    resultText.color = new Color(0.94117647058f, 0.94117647058f, 0.94117647058f);
                }
            }
            else
            {
                resultObj.SetActive(false);
            }

            // The starting value is not clamped here; only AddTiming applies the limits.
            this.CurrentTiming = currentTiming;
            timingText.text = this.CurrentTiming.ToString();

            return this;
        }
        
        // ボタンイベント
        protected override void OnSetClickEvent()
        {
            // タップイベントを発行
            cancelButton
                .OnClickAsObservable()
                .Subscribe(__ =>
                {
                    popAnim
                    .Close()
                    .Subscribe(_ =>
                    {
                        // The choice is emitted only after the close animation reports, and
                        // completing the stream lets the caller destroy the popup.
                        if (result != null)
                        {
                            result.OnNext(TimingAdjustmentTapType.Cancel);
                            result.OnCompleted();
                        }
                    })
                    .AddTo(this);
                })
                .AddTo(this);

            backButton
            .OnClickAsObservable()
            .Subscribe(__ =>
            {
                popAnim
                .Close()
                .Subscribe(_ =>
                {
                    if (result != null)
                    {
                        result.OnNext(TimingAdjustmentTapType.Back);
                        result.OnCompleted();
                    }
                })
                .AddTo(this);
            })
            .AddTo(this);

            playButton
            .OnClickAsObservable()
            .Subscribe(__ =>
            {
                popAnim
                .Close()
                .Subscribe(_ =>
                {
                    if (result != null)
                    {
                        result.OnNext(TimingAdjustmentTapType.Play);
                        result.OnCompleted();
                    }
                })
                .AddTo(this);
            })
            .AddTo(this);

            // 長押し移動機能
            slowButton.ClickAction = slowButton.LongPressAction = () => { AddTiming(-1); };
            // A drag moves the value one step per drag event, in the same direction as a click.
            slowButton.DragAction = _ => { AddTiming(-1); };
            fastButton.ClickAction = fastButton.LongPressAction = () => { AddTiming(1); };
            fastButton.DragAction = _ => { AddTiming(1); };
        }

        private void AddTiming(int add)
        {
            // Clamps the value and plays the tap sound only when the step lands within limits. For
            // example, 29 + 1 gives 30 with the sound, while 30 + 1 gives 31, which is clamped
            // back to 30 in silence.
            CurrentTiming += add;

            if (CurrentTiming > timingValueLimit)
                CurrentTiming = timingValueLimit;
            else if (CurrentTiming < -30)
                CurrentTiming = -30;
            else
                CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());

            // The text is refreshed even when the step was clamped.
            timingText.text = this.CurrentTiming.ToString();
        }
    }
}
