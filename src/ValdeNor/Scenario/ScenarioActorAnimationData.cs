/*
 * ScriptableObject listing animation clips for scenario actors, cached in a static field after the
 * first load. LoadAsObservable loads the asset only when nothing is cached and otherwise emits the
 * cached one. Release unloads it so the next call loads it again.
 */
using System;
using System.Collections.Generic;
using VELBEVEX.AssetBundle;
using UniRx;
using UnityEngine;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// シナリオで使用するアニメーショのデータを管理するScriptableObject。
    /// </summary>
    [Serializable]
    public class ScenarioActorAnimationData : ScriptableObject
    {
        [SerializeField]
        public List<AnimationClip> animations = new List<AnimationClip>();

        // ScriptableObjectのためstaticな領域に保持することでシーンを跨いで参照可能にする
        public static ScenarioActorAnimationData actorAnimationData = null;

        /// <summary>
        /// データを読み込みデータを返す
        /// </summary>
        public static IObservable<ScenarioActorAnimationData> LoadAsObservable()
        {
            // データが存在していなければ読み込みデータを返す
            if (actorAnimationData == null)
            {
                // Do stores the result only as it arrives, so the cache stays empty until this
                // stream is subscribed and emits.
                return AssetLoader
                        .LoadAsObservable<ScenarioActorAnimationData>(AssetPath.ScenarioAnimation())
                        .Do(x => actorAnimationData = x);
            }

            // データが存在していればデータを返す
            return Observable.Create<ScenarioActorAnimationData>(observer =>
            {
                // Emits and completes during Subscribe; the returned disposable does nothing.
                observer.OnNext(actorAnimationData);
                observer.OnCompleted();
                return Disposable.Create(() => { });
            });
        }

        /// <summary>
        /// データの解放
        /// </summary>
        public void Release()
        {
            // Acts on the static cache, not on this instance.
            if (actorAnimationData != null)
            {
                Resources.UnloadAsset(actorAnimationData);
                actorAnimationData = null;
            }
        }
    }
}
