/*
 * Blink settings asset: the eye and eyebrow target names to close, the length of each phase, and
 * the random range between automatic blinks.
 */
using System;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem.FacialModule
{
    public class ActorBlinkParam : ScriptableObject
    {
        public string eyeTargetName;
        public string eyebrowTargetName;
        public float closeDuration;
        public float openDuration;
        public float autoBlinkIntervalMin;
        public float autoBlinkIntervalMax; 

        public static ActorBlinkParam Load()
        {
            // Both loaders use the same path; this one reads from Resources at once,
            // LoadAsObservable goes through the asset bundle loader.
            return Resources.Load<ActorBlinkParam>( "Actor/Settings/ActorBlinkParameter" );
        }

        public static IObservable<ActorBlinkParam> LoadAsObservable()
        {
            return VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<ActorBlinkParam>( "Actor/Settings/ActorBlinkParameter" );
        }
    }
}
