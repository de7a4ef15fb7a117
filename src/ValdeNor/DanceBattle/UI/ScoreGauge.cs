/*
 * Displays a two-sided score gauge whose value runs from −0.95 to 0.95, with 0 at the centre.
 * Callers set GaugeValue, and Update moves the displayed value toward it by a fixed step each
 * frame. It then slides the border and resizes the mask outward from the centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle.UI
{
    /// <summary>
    /// フィーバーゲージ(仕様変更0510に伴いスコアゲージに)
    /// </summary>
    public class ScoreGauge : MonoBehaviour
    {
        [SerializeField]
        protected RectTransform border;

        [SerializeField]
        protected RectTransform gauge;

        [SerializeField]
        protected RectTransform mask;

        // とりうる値が[-1, 1]だが、1と-1だとゲージが見えなくなるので調整するための値
        const float valueMax = 0.95f;

        /// <summary>
        /// ゲージの補間スピード。等速。下げると延乗的な動きになる
        /// </summary>
        const float diffMax = 0.005f;
        
        // 目標値
        float targetValue = 0;
        
        // 現在値
        float currentValue = 0;

        /// <summary>
        /// The full mask width, taken from the gauge. Half of it corresponds to the centre.
        /// </summary>
        float maskMaxWidth;


        private void Awake()
        {
            maskMaxWidth = gauge.sizeDelta.x;
            // いらないかもしれないけど
            currentValue = 0;
            // Starts the mask at the centre, matching currentValue 0.
            mask.sizeDelta = new Vector2(maskMaxWidth / 2f, mask.sizeDelta.y);
        }

        void Update()
        {
            if (currentValue != targetValue)
            {
                var diffValue = targetValue - currentValue;
                // 値の増減量が閾値を超えていたら...
                if (diffMax <= Mathf.Abs(diffValue))
                {
                    if (0 > diffValue)
                    {
                        // マイナスの値なら-0.005fを適用
                        diffValue = -diffMax;
                    }
                    else
                    {
                        diffValue = diffMax;
                    }
                }

                currentValue += diffValue;

                // Snaps to the target when within 0.001, so the inequality check above settles.
                if(Mathf.Abs(targetValue - currentValue) < 0.001)
                {
                    currentValue = targetValue;
                }

                // Maps the value to an offset from the centre. On a 400-wide gauge, 0.5 gives 100,
                // which places the border at x 100 and makes the mask 200 + 100 = 300 wide,
                // provided sizeDelta.x is also 400.
                var gaugePos = (currentValue * gauge.rect.width * 0.5f );

                border.SetLocalX(gaugePos);
                mask.sizeDelta = new Vector2(maskMaxWidth * 0.5f + gaugePos, mask.sizeDelta.y);
            }
        }

        public float GaugeValue
        {
            get
            {
                return targetValue;
            }
            set
            {
                // Out-of-range values are clamped. The getter returns the target, not the
                // displayed value.
                targetValue = Mathf.Clamp(value, -valueMax, valueMax);
            }
        }
    }
}
