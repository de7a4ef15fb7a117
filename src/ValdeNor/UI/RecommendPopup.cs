/*
 * Popup where the player picks recommendation options, which it hands back through the result
 * stream. Toggles only play sounds while they change; their states are read into recommendData
 * when Decide is pressed. Both buttons first play the close animation. Then Cancel completes the
 * stream with no value, while Decide emits the chosen data and completes.
 */
using System;
using UniRx;
using ValdeNor.Card;
using UnityEngine;
using UnityEngine.UI;
using CommonEnums;
using CRI.Adx2;
using ValdeNor.Character;
using ValdeNor.Team;



namespace ValdeNor.UI
{
    public class RecommendPopup : PopupBaseCustom<RecommendData>
    {
        [SerializeField] private Button canselButton;
        [SerializeField] private Button decideButton;
        [SerializeField] private Toggle dancerFixingToggle;
        [SerializeField] private Toggle[] recommendToggles;
        private RecommendData recommendData = new RecommendData();

        public void SeetToggleData()
        {
            recommendData.dancerChangeType = dancerFixingToggle.isOn ? 2 : 1;

            // recommendType is the 1-based index of an active toggle, so the second of three gives
            // 2. If several are on, the last one wins. If none is on, the field keeps its earlier
            // value.
            for (int i = 0; i < recommendToggles.Length; i++)
            {
                if (recommendToggles[i].isOn)
                {
                    recommendData.recommendType = i + 1;
                }
            }
        }

        /// <summary>The buttons and toggles, as the scene joined them.</summary>
        protected override void OnSetClickEvent()
        {
            canselButton.OnClickAsObservable().Subscribe(OnClickCansel).AddTo(this);
            decideButton.OnClickAsObservable().Subscribe(OnClickDecide).AddTo(this);
            dancerFixingToggle.onValueChanged.AddListener(SetDancerFixingToggle);
            foreach (var toggle in recommendToggles) toggle.onValueChanged.AddListener(SetToggle);
        }

        private void OnClickCansel(Unit _)
        {
            popAnim.Close().Subscribe(__ =>
            {
                if (result != null)
                {
                    result.OnCompleted();
                }
            }).AddTo(this);
        }

        private void OnClickDecide(Unit _)
        {
            popAnim.Close().Subscribe(__ =>
            {
                if (result != null)
                {
                    // Toggle states are read only after the close animation ends, and only when a
                    // result stream exists.
                    SeetToggleData();
                    result.OnNext(recommendData);
                    result.OnCompleted();
                }
            }).AddTo(this);
        }

        private static void SetDancerFixingToggle(bool isOn)
        {
            if (isOn)
            {
                SoundManager.PlaySe("SE_SYS_MOTSU");
            }
            else
            {
                SoundManager.PlaySe("SE_SYS_HANASU");
            }
        }

        /// <summary>
        /// Only switching on plays a sound, unlike the fixing toggle, which plays one either way.
        /// </summary>
        private static void SetToggle(bool isOn)
        {
            if (isOn)
            {
                SoundManager.PlaySe("SE_SYS_MOTSU");
            }
        }
    }
}
