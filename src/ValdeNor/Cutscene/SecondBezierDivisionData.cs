/*
 * Per-division data holding three positions, a curve type and a single easing curve that defaults
 * to ease-in-out from 0 to 1.
 */
namespace ValdeNor.Cutscene
{
	using CynoTra;
	using UnityEngine;
	using UnityEngine.Playables;

	/// <summary>
	/// 二次曲线数据
	/// </summary>
	[System.Serializable]
	public class SecondBezierDivisionData : TimelineItemDivisionData
	{
		public Vector3 Position1;

		public Vector3 Position2;

		public Vector3 Position3;

		public AnimationCurveType animationCurve;//动画曲线类型

		public AnimationCurve singleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);//单轴曲线

	}
}
