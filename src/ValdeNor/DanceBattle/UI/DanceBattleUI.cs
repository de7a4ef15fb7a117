/*
 * Battle HUD that fades in when the battle starts, moves a progress icon across a gauge in step
 * with elapsed time, and fades out at the ending demo. Awake fills the killer trick trigger list
 * from child objects when none is serialized. Before the tutorial is finished, it also tags three
 * child elements with TutorialUI. Init initialises each trigger and starts the per-frame progress
 * stream. Show, Hide and FadeCanvas animate canvasGroup alpha on unscaled time, while ForceHide
 * deactivates the object instead.
 */
using ValdeNor.DanceBattle.KillerTrick;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle.UI
{
    public class DanceBattleUI : MonoBehaviour
    {
        [SerializeField]
        CanvasGroup canvasGroup;
        [SerializeField]
        RectTransform progressGauge;
        [SerializeField]
        RectTransform progressIcon;
        /// <summary>
        /// Its anchorMin.x marks the point 28 seconds before the time limit.
        /// </summary>
        [SerializeField]
        RectTransform killerTrickLimitGauge;
        [SerializeField]
        KillerTrickTrigger[] killerTrickTriggers;

        // The scene held a killer trick trigger a team on the battle UI, in TeamID order.
        void Awake()
        {
            // Serialized triggers take precedence. Only an empty array is replaced by the child
            // lookup.
            killerTrickTriggers = killerTrickTriggers.Length > 0 ? killerTrickTriggers : new KillerTrickTrigger[] { GetComponentInChildren<PlayerKillerTrickTrigger>(), GetComponentInChildren<RivalKillerTrickTrigger>() };
            // The scene carried the tutorial's marks on the center dancer's killer trick icon and the two partner faces to pick.
            foreach (var (mark, id) in User.User.IsTutorialEnd ? new (Component, string)[0] : new (Component, string)[] { (GetComponentsInChildren<TriggerAnimController>(true)[1], "CenterIcon"), (GetComponentsInChildren<KillerTrickSpriteSetter>(true)[1], "offset2"), (GetComponentsInChildren<KillerTrickSpriteSetter>(true)[2], "offset3") })
            {
                // Once the tutorial has ended the array is empty and nothing is tagged. Otherwise
                // the second TriggerAnimController and the second and third
                // KillerTrickSpriteSetter, inactive ones included, are renamed and each gets a
                // TutorialUI.
                mark.name = id;
                mark.gameObject.AddComponent<Tutorial.TutorialUI>();
            }
        }

        public void Init()
        {
            // Set when the battle start is seen, and 0 until then.
            var timeRate = 0f;
            // The gauge width is read once here, so later resizes don't change the icon's range.
            var width = progressGauge.rect.width;

            this.UpdateAsObservable()
                .Where(_ => DanceBattleUtility.DanceBattle.IsStartRP.Value)
                .Take(1)
                .Do(_ =>
                {
                    // For example, a LimitTime of 140 gives a timeRate of 1/140 and a marker at 1
                    // − 28/140 = 0.8.
                    timeRate = 1f / DanceBattleUtility.DanceBattle.LimitTime;
                    var markerPos = 1f - (28f / DanceBattleUtility.DanceBattle.LimitTime);
                    killerTrickLimitGauge.anchorMin = new Vector2(markerPos, 0f);

                    // In auto play, the HUD fades in only when AutoPlayInfo.GenerateTiming is
                    // above 1. Without AutoPlayInfo it always fades in.
                    if (DanceBattleUtility.DanceBattle.StageData.IsAutoPlay && DanceBattleUtility.DanceBattle.StageData.AutoPlayInfo != null)
                    {
                        if (DanceBattleUtility.DanceBattle.StageData.AutoPlayInfo.GenerateTiming > 1)
                        {
                            Show();
                        }
                    }
                    else
                    {
                        Show();
                    }
                })
                .ContinueWith(_ =>
                {
                    // After the one-off setup, switches to a per-frame stream for the rest of the
                    // battle.
                    return this.UpdateAsObservable();
                })
                .TakeWhile(_ => !(DanceBattleMain.CurrentState == DanceBattleState.EndingDemo))
                .Subscribe(_ =>
                {
                    // For example, 70 of 140 seconds on a 400-wide gauge gives a local x of 200.
                    var x = (DanceBattleUtility.DanceBattle.ElapsedTime * timeRate);
                    progressIcon.SetLocalX(x * width);
                },
                    () =>
                    {
                        // Reached when the state becomes EndingDemo, and fades out over 0.3
                        // seconds.
                        Hide();
                    }
                );

            // Triggers are initialised right away, without waiting for the battle start.
            foreach (var killerTrick in killerTrickTriggers)
            {
                killerTrick.Init();
            }
        }

        public void ShowPlayerIcons(bool defaultShow)
        {
            // Uses the Player enum value as the index. It acts only when that slot holds a
            // PlayerKillerTrickTrigger.
            if(killerTrickTriggers[TeamID.Player.GetHashCode()] is PlayerKillerTrickTrigger)
            {
                var trigger = killerTrickTriggers[TeamID.Player.GetHashCode()] as PlayerKillerTrickTrigger;
                trigger.ShowPlayerKillerTrickIcons(defaultShow);
            }
        }

        public void Show(Action ended = null)
        {
            // When the UI is off, ended is not invoked either.
            if (DanceBattleMain.ShowUI == false)
            {
                return;
            }

            // これが呼ばれたらフェードインしか流れないので一旦0.3で固定しました
            FadeCanvas(0.3f, 0, 1, ended);
        }

        public void Hide(Action ended = null)
        {
            // Unlike Show, this ignores ShowUI.
            FadeCanvas(0.3f, 1, 0, ended);
        }

        public void Hide(float duration, float from = 1, float to = 0, Action ended = null)
        {
            FadeCanvas(duration, from, to, ended);
        }

        public void ForceHide()
        {
            // Deactivates the canvas group's object instead of fading, and leaves alpha unchanged.
            canvasGroup.gameObject.SetActive(false);
        }

        public void FadeCanvas(float durationTime, float fromAlpha, float toAlpha, Action ended)
        {
            // A zero or negative duration applies toAlpha at once and invokes ended synchronously.
            if (0 >= durationTime)
            {
                canvasGroup.alpha = toAlpha;
                ended?.Invoke();
                return;
            }

            float time = 0;
            float timeRate = (1f / durationTime);

            this.UpdateAsObservable()
                .TakeWhile(_ => durationTime > time)
                .Subscribe(_ =>
                {
                    // Unscaled time keeps fades running even when Time.timeScale is 0 or changed.
                    time += Time.unscaledDeltaTime;
                    // Lerp clamps t to 0..1. For example, 0.15 seconds into a 0.3-second fade
                    // gives the midpoint alpha.
                    canvasGroup.alpha = Mathf.Lerp(fromAlpha, toAlpha, (time * timeRate));
                },
                    () =>
                    {
                        // Completion writes toAlpha exactly, covering the last frame's partial
                        // step.
                        if (canvasGroup != null)
                        {
                            canvasGroup.alpha = toAlpha;
                        }
                        ended?.Invoke();
                    }
                );
        }
    }
}
