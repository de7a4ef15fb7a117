/*
 * Exposes a curve-type selector alongside a single curve and separate X, Y and Z curves, all of
 * which can be read and assigned.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
	public interface IAnimationCurve
	{
		AnimationCurveType animationCurve
		{
			get;
			set;
		}

		AnimationCurve singleCurve
		{
			get;
			set;
		}

		AnimationCurve multiCurveX
		{
			get;
			set;
		}

		AnimationCurve multiCurveY
		{
			get;
			set;
		}

		AnimationCurve multiCurveZ
		{
			get;
			set;
		}
	}
}
