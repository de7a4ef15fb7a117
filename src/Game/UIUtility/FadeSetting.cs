/*
 * Fade parameters are readable from outside but not writable: the constructor fills five private
 * fields and read-only properties expose them. [SerializeField] lets Unity fill the same fields
 * from inspector data, so a value can come from either code or a serialized asset.
 */
using System;
using UnityEngine;

namespace Game.UIUtility
{
    /// <summary>
    /// フェードの設定
    /// </summary>
    [Serializable]
    public struct FadeSetting
    {
        /// <summary>
        /// <para>フェードの設定</para>
        /// </summary>
        /// <param name="fadeType">フェードタイプ</param>
        /// <param name="durationTime">フェード時間</param>
        /// <param name="fromAlpha">開始時のアルファ</param>
        /// <param name="toAlpha">終了時のアルファ</param>
        /// <param name="delaySec">フェード開始時間</param>
        public FadeSetting(FadeType fadeType, float durationTime, float fromAlpha, float toAlpha, float delaySec)
        {
            // Being a struct, every field must be assigned before the constructor returns; the
            // order does not matter since nothing reads them yet.
            this.durationTime = durationTime;
            this.fromAlpha = fromAlpha;
            this.toAlpha = toAlpha;
            this.delaySec  = delaySec;

            this.fadeType = fadeType;
        }

        /// <summary>フェードタイプ</summary>
        public FadeType FadeType => fadeType;

        /// <summary>フェード時間</summary>
        public float DurationTime => durationTime;

        /// <summary>開始時のアルファ</summary>
        public float FromAlpha => fromAlpha;

        /// <summary>終了時のアルファ</summary>
        public float ToAlpha => toAlpha;

        /// <summary>フェード開始時間</summary>
        public float DelaySec => delaySec;

        /// <summary>
        /// Private but serialized, so Unity stores and edits these in the inspector while code only
        /// reads them through the properties.
        /// </summary>
        [SerializeField]
        private FadeType fadeType;
        [SerializeField]
        private float durationTime;
        [SerializeField]
        private float fromAlpha;
        [SerializeField]
        private float toAlpha;
        [SerializeField]
        private float delaySec;
        
    }
}
