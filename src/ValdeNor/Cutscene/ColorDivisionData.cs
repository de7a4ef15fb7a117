/*
 * Serializable key for a color timeline: a time inherited from the base division data, a target
 * color, and an easing mode with either one shared curve or one curve per channel. The constructor
 * resets every field to the same defaults as the field initializers: white, no easing, and
 * ease-in-out curves from (0,0) to (1,1).
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    // 色情報
    [System.Serializable]
    public sealed class ColorDivisionData : CynoTra.TimelineItemDivisionData
    {
        public Color color = Color.white;
        public AnimationCurveType animationCurve = AnimationCurveType.None;

        public AnimationCurve singleCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public AnimationCurve multiCurveR = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public AnimationCurve multiCurveG = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public AnimationCurve multiCurveB = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public AnimationCurve multiCurveA = AnimationCurve.EaseInOut(0, 0, 1, 1);

        public ColorDivisionData() : base()
        {
            this.time = 0f;
            this.color = Color.white;
            this.animationCurve = AnimationCurveType.None;
            this.singleCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            this.multiCurveR = AnimationCurve.EaseInOut(0, 0, 1, 1);
            this.multiCurveG = AnimationCurve.EaseInOut(0, 0, 1, 1);
            this.multiCurveB = AnimationCurve.EaseInOut(0, 0, 1, 1);
            this.multiCurveA = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }
    }
}
