/*
 * Lip sync settings asset: the sequence folder, the renderer to drive, a sequence and the blend
 * targets to move, loaded from one resource path.
 */
using System;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem.FacialModule
{
    public sealed class ActorLipSyncContext : ScriptableObject
    {
        public string lipSyncSequenceDir = "Lipsync";

        public string rendererName;
        public OVRLipSyncSequence lipSyncSequence;
        /// <summary>
        /// Sized by OVRLipSync.VisemeCount, so each index holds a target name for one viseme.
        /// </summary>
        public string[] blendTargets = new string[OVRLipSync.VisemeCount];

        public static ActorLipSyncContext Load()
        {
            var asset = Resources.Load<ActorLipSyncContext>( "Actor/Settings/ActorLipSyncContext" );
            return asset;
        }

        public static IObservable<ActorLipSyncContext> LoadAsync()
        {
            return VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<ActorLipSyncContext>( "Actor/Settings/ActorLipSyncContext" );
        }
    }
}
