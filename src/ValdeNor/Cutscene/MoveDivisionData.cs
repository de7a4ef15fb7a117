/*
 * One waypoint for MovePositionAction: VecValue is the position reached at the division time, and
 * the curve settings shape the segment leaving that waypoint. Curves default to ease-in-out.
 */
namespace ValdeNor.Cutscene
{
	using CynoTra;
	using UnityEngine;
	using UnityEngine.Playables;

	/// <summary>
	/// 移动数据
	/// </summary>
	[System.Serializable]
	public class MoveDivisionData : TimelineItemDivisionData
	{
		public Vector3 VecValue;//偏移量

		public AnimationCurveType animationCurve;//动画曲线类型

		public AnimationCurve singleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);//单轴曲线

		public AnimationCurve multiCurveX = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);//多轴曲线X

		public AnimationCurve multiCurveY = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);//多轴曲线Y

		public AnimationCurve multiCurveZ = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);//多轴曲线Z
    }
}
