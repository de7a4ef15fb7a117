using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
	/// <summary>
	/// 限界突破ブーストの演出。ブースト数とゲージを変化前から変化後へ動かし、タップで閉じる
	/// </summary>
	public class LimitBoostAnim : MonoBehaviour
	{
		[SerializeField] private Text boostNumText = null;		// ブースト数
		[SerializeField] private Slider boostGauge = null;		// ブーストゲージ
		[SerializeField] private Button closeButton = null;	// 閉じるボタン（画面全体）
		[SerializeField] private float gaugeTime = 0.5f;		// ゲージが動く秒数

		/// <summary>変化前と変化後のブースト数・ゲージ値をセットして演出を始める</summary>
		public void Init(int beforeBoostNum, float beforeGaugeValue, int afterBoostNum, float afterGaugeValue)
		{
			boostNumText.text = beforeBoostNum.ToString();
			boostGauge.value = beforeGaugeValue;
			closeButton.OnClickAsObservable().First().Subscribe(_ => Destroy(gameObject)).AddTo(this);
			StartCoroutine(MoveGauge(beforeBoostNum, beforeGaugeValue, afterBoostNum, afterGaugeValue));
		}

		/// <summary>
		/// A rise of the boost count fills the gauge to its top first, then restarts it from its
		/// bottom up to the new value.
		/// </summary>
		private IEnumerator MoveGauge(int beforeBoostNum, float beforeGaugeValue, int afterBoostNum, float afterGaugeValue)
		{
			if (afterBoostNum > beforeBoostNum)
			{
				yield return Fill(beforeGaugeValue, boostGauge.maxValue);
				boostGauge.value = boostGauge.minValue;
				beforeGaugeValue = boostGauge.minValue;
			}
			boostNumText.text = afterBoostNum.ToString();
			yield return Fill(beforeGaugeValue, afterGaugeValue);
		}

		private IEnumerator Fill(float from, float to)
		{
			for (float time = 0f; time < gaugeTime; time += Time.deltaTime)
			{
				boostGauge.value = Mathf.Lerp(from, to, time / gaugeTime);
				yield return null;
			}
			boostGauge.value = to;
		}
	}
}
