/*
 * Shows the clock and the network state. Both are polled every frame with
 * ObserveEveryValueChanged, which emits only when the value changes, and the subscriptions end
 * with the component.
 */
namespace ValdeNor.Menu.Common.Device.Status
{
	using System;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// 端末の状態表示（時刻と通信状態）
	/// </summary>
	public class DeviceStatus : MonoBehaviour
	{
		[SerializeField]
		private Text timeText = null;
		[SerializeField]
		private GameObject wifiIcon = null;
		[SerializeField]
		private GameObject carrierIcon = null;
		[SerializeField]
		private GameObject offlineIcon = null;

		private void Start()
		{
			// Redrawn whenever the shown minute changes.
			this.ObserveEveryValueChanged(_ => DateTime.Now.ToString("HH:mm"))
				.Subscribe(time => this.timeText.text = time)
				.AddTo(this);

			this.ObserveEveryValueChanged(_ => Application.internetReachability)
				.Subscribe(reachability =>
				{
					// Exactly one of the three icons is active for each reachability value.
					this.wifiIcon.SetActive(reachability == NetworkReachability.ReachableViaLocalAreaNetwork);
					this.carrierIcon.SetActive(reachability == NetworkReachability.ReachableViaCarrierDataNetwork);
					this.offlineIcon.SetActive(reachability == NetworkReachability.NotReachable);
				})
				.AddTo(this);
		}
	}
}
