/*
 * Tuning asset for the eye highlight and pupil effect: position, base scale and random shake
 * amplitude; the Range attributes only bound the Inspector sliders.
 */
using System;
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
    public class ActorEyeLightParam : ScriptableObject
    {
        public Vector2 pos;
        [Range( 0, 1.2f )]
        public float scale;
        [Range( 0, 1 )]
        public float shakeAmp;
        [Range( 0, 0.1f )]
        public float interval;

        [Range( 0, 1.2f )]
        public float pupilScale;

        [Range( 0f, 1f )]
        public float pupilShakeAmp;
        [Range( 0, 0.1f )]
        public float pupilShakeInterval;
    }
}
