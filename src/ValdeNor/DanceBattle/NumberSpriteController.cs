using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// 数字をスプライトの並びで表示するクラスです
    /// </summary>
    public class NumberSpriteController : MonoBehaviour
    {
        /// <summary>桁ごとの表示(一の位から順に並べる)</summary>
        [SerializeField]
        private Image[] digitImages = default;

        /// <summary>0から9の数字の画像</summary>
        [SerializeField]
        private Sprite[] numberSprites = default;

        /// <summary>表示をまとめて出し入れする親</summary>
        [SerializeField]
        private GameObject parent = default;

        /// <summary>カウントアップにかける時間</summary>
        private float countUpSecond = 0f;

        private IDisposable countUpDisposable = null;

        /// <summary>表示している値</summary>
        public int CurrentValue { get; private set; }

        /// <summary>表示をまとめて出し入れする親(未設定なら自身)</summary>
        public GameObject Parent => parent != null ? parent : gameObject;

        /// <summary>
        /// カウントアップにかける時間を設定する
        /// </summary>
        public void SetCountUpSecond(float second)
        {
            countUpSecond = second;
        }

        /// <summary>
        /// 表示している値から指定の値まで数字を変化させる
        /// </summary>
        public void CountUp(int value)
        {
            StopCountUp();

            // With no count-up time the value is shown at once.
            if (countUpSecond <= 0f)
            {
                SetSprite(value);
                return;
            }

            int from = CurrentValue;
            float time = 0f;
            float timeRate = 1f / countUpSecond;

            // A new CountUp starts from whatever is shown, so overlapping calls never jump back.
            countUpDisposable = this.UpdateAsObservable()
                .TakeWhile(_ => countUpSecond > time)
                .Subscribe(_ =>
                {
                    time += Time.deltaTime;
                    ShowValue(Mathf.RoundToInt(Mathf.Lerp(from, value, time * timeRate)), false, false);
                },
                () =>
                {
                    ShowValue(value, false, false);
                    countUpDisposable = null;
                });
        }

        /// <summary>
        /// 数字をすぐに表示する
        /// </summary>
        /// <param name="value">表示する値</param>
        /// <param name="isZeroFill">上の桁を0で埋めるかどうか</param>
        /// <param name="isHideZero">0の時に何も表示しないかどうか</param>
        public void SetSprite(int value, bool isZeroFill = false, bool isHideZero = false)
        {
            StopCountUp();
            ShowValue(value, isZeroFill, isHideZero);
        }

        private void ShowValue(int value, bool isZeroFill, bool isHideZero)
        {
            CurrentValue = value;

            if (digitImages == null || numberSprites == null || numberSprites.Length < 10)
            {
                return;
            }

            // Negative values are shown by their magnitude; digits beyond the images are cut.
            int rest = Mathf.Abs(value);
            for (int i = 0; i < digitImages.Length; i++)
            {
                var image = digitImages[i];
                if (image == null)
                {
                    continue;
                }

                // The ones digit always shows (unless a hidden zero); higher digits show while
                // value remains, or always when zero-filling.
                bool show = (i == 0 || rest > 0 || isZeroFill) && !(isHideZero && value == 0);
                image.gameObject.SetActive(show);
                if (show)
                {
                    image.sprite = numberSprites[rest % 10];
                }
                rest /= 10;
            }
        }

        private void StopCountUp()
        {
            if (countUpDisposable != null)
            {
                countUpDisposable.Dispose();
                countUpDisposable = null;
            }
        }

        private void OnDestroy()
        {
            StopCountUp();
        }
    }
}
