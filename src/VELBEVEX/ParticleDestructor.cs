/*
 * Destroys the configured target, or this GameObject when none is set, once the attached
 * ParticleSystem stops playing.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

namespace VELBEVEX
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleDestructor : MonoBehaviour
    {
        [SerializeField]
        GameObject destructorTarget;

        private void Start()
        {
            ParticleSystem particle = GetComponent<ParticleSystem>();

            // A system not playing at Start is destroyed on the first frame; Take(1) keeps it to
            // one Destroy call.
            this.UpdateAsObservable()
                .Where(_ => particle.isPlaying == false)
                .Take(1)
                .Subscribe(_ =>
                {
                    if(destructorTarget == null){
                        destructorTarget = this.gameObject;
                    }
                    Destroy(destructorTarget);
                });
        }
    }
}
