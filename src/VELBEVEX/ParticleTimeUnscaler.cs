/*
 * Advances the attached ParticleSystem by unscaled frame time each Update while enabled, so it
 * keeps animating when Time.timeScale is 0.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

namespace VELBEVEX
{
    [RequireComponent(typeof(ParticleSystem))]
	public class ParticleTimeUnscaler : MonoBehaviour
    {
		private void OnEnable()
		{
			ParticleSystem particle = GetComponent<ParticleSystem>();

			this.UpdateAsObservable()
			    .TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					particle.Simulate(Time.unscaledDeltaTime, true, false);
				});
		}
		
	}
}
