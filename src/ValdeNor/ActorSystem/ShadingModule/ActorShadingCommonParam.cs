/*
 * Shared skin shading asset: two light/dark reference color pairs and the clamp bounds for the
 * outline scale. Load reads it synchronously from Resources, and LoadAsObservable loads it
 * asynchronously through AssetLoader; both use the same path.
 */
using System;
using VELBEVEX.AssetBundle;
using UniRx;
using UnityEngine;

namespace ValdeNor.ActorSystem.ShadingModule
{
    public class ActorShadingCommonParam : ScriptableObject
    {
        public const string kResourcePath = "Actor/Settings/ActorShadingCommonParam";

        public Color color0Light;
        public Color color0Dark;
        public Color color1Light;
        public Color color1Dark;
        /// <summary>
        /// These bounds clamp the camera-derived outline scale in
        /// ActorShadingController.GetOutlineScale.
        /// </summary>
        public float outlineScaleMin = 0.0f;
        public float outlineScaleMax = 3.0f;

        /// <summary>
        /// Resourceからアセットを読み込んで返す。
        /// </summary>
        /// <returns>アセット。</returns>
        public static ActorShadingCommonParam Load()
        {
            return Resources.Load<ActorShadingCommonParam>(kResourcePath);
        }

        /// <summary>
        /// AssetBundleからアセットを非同期で読み込み、読み込んだアセットが入ったIObservableを返す
        /// </summary>
        /// <returns>アセットのIObservable</returns>
        public static IObservable<ActorShadingCommonParam> LoadAsObservable()
        {
            return AssetLoader.LoadAsObservable<ActorShadingCommonParam>(kResourcePath);
        }
    }
}
