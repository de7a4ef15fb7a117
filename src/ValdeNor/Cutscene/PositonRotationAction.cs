/*
 * Moves and rotates a transform entity together over a clip, with both driven by the same elapsed
 * fraction. Position is lerped as a vector. Rotation is lerped between quaternions built from the
 * start and end Euler angles, then read back as Euler angles. Each channel picks its own mode:
 * linear, one shared curve, or a separate curve per axis. OnEnter saves the current position and
 * rotation for OnReverseExit, and OnExit snaps both to their end values.
 */
namespace ValdeNor.Cutscene
{
	using UnityEngine;

	using Utage;
	using CynoTra;

	/// <summary>
	/// 移动行为+旋转行为
	/// </summary>
	public sealed class PositonRotationAction : TimelineAction<ITransformEntity>
	{
		[SerializeField] Vector3 m_position;//起始位置

		[SerializeField] Vector3 m_endPosition;//终止位置

		[SerializeField] Vector3 m_rotation;//起始旋转量

		[SerializeField] Vector3 m_endRotation;//终止旋转量

		Vector3 m_prevPosition;//前一个位置

		/// <summary>
		/// Captured in OnEnter with m_prevPosition and restored in OnReverseExit; not serialized.
		/// </summary>
		Vector3 m_prevRotation;//前一个旋转量

		//位置动画曲线类型
		public AnimationCurveType positionAnimationCurve;

		//旋转动画曲线类型
		public AnimationCurveType rotationAnimationCurve;

		//位置单轴曲线
		public AnimationCurve positionSingleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		//位置多轴曲线 X
		public AnimationCurve positionMultiCurveX = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		//位置多轴曲线 Y
		public AnimationCurve positionMultiCurveY = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		//位置多轴曲线 Z
		public AnimationCurve positionMultiCurveZ = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		//旋转单轴曲线
		public AnimationCurve rotationSingleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		//旋转多轴曲线 X
		public AnimationCurve rotationMultiCurveX = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		//旋转多轴曲线 Y
		public AnimationCurve rotationMultiCurveY = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		//旋转多轴曲线 Z
		public AnimationCurve rotationMultiCurveZ = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		//进入片段
		protected override void OnEnter(ITransformEntity trans)
		{
			m_prevPosition = trans.position;
			m_prevRotation = trans.rotation;
		}
	
		//逆向进入
		protected override void OnReverseEnter(ITransformEntity trans)
		{}

		//退出片段
		protected override void OnExit(ITransformEntity trans)
		{
			trans.position = m_endPosition;
			trans.rotation = m_endRotation;
		}

		//逆向退出
		protected override void OnReverseExit(ITransformEntity trans)
		{
			trans.position = m_prevPosition;
			trans.rotation = m_prevRotation;
		}

		//每帧的执行逻辑
		protected override void OnUpdated(ITransformEntity trans)
		{
			// Both channels share p = RunningTime / duration, and each Lerp clamps its factor to
			// 0..1.
			float p = RunningTime / duration;
			switch (positionAnimationCurve)
			{
				case AnimationCurveType.None:
					trans.position = Vector3.Lerp(m_position, m_endPosition, p);
					break;
				case AnimationCurveType.Single:
					trans.position = Vector3.Lerp(m_position, m_endPosition, positionSingleCurve.Evaluate(p));
					break;
				case AnimationCurveType.Multi:
					Vector3 v1 = trans.position;
					v1.x = Mathf.Lerp(m_position.x, m_endPosition.x, positionMultiCurveX.Evaluate(p));
					v1.y = Mathf.Lerp(m_position.y, m_endPosition.y, positionMultiCurveY.Evaluate(p));
					v1.z = Mathf.Lerp(m_position.z, m_endPosition.z, positionMultiCurveZ.Evaluate(p));
					trans.position = v1;
					break;
			}
			switch (rotationAnimationCurve)
			{
				case AnimationCurveType.None:
					// Reading back through eulerAngles gives angles in 0..360, so a start of -90
					// can come out as 270.
					trans.rotation = Quaternion.Lerp(Quaternion.Euler(m_rotation), Quaternion.Euler(m_endRotation), p).eulerAngles;
					break;
				case AnimationCurveType.Single:
					trans.rotation = Quaternion.Lerp(Quaternion.Euler(m_rotation), Quaternion.Euler(m_endRotation), rotationSingleCurve.Evaluate(p)).eulerAngles;
					break;
				case AnimationCurveType.Multi:
					Vector3 v2 = trans.rotation;
					// Per-axis mode runs three whole-rotation quaternion lerps at each axis's
					// weight and keeps one Euler component from each; the combined angles are then
					// passed through Quaternion.Euler and read back.
					v2.x = Quaternion.Lerp(Quaternion.Euler(m_rotation), Quaternion.Euler(m_endRotation), rotationMultiCurveX.Evaluate(p)).eulerAngles.x;
					v2.y = Quaternion.Lerp(Quaternion.Euler(m_rotation), Quaternion.Euler(m_endRotation), rotationMultiCurveY.Evaluate(p)).eulerAngles.y;
					v2.z = Quaternion.Lerp(Quaternion.Euler(m_rotation), Quaternion.Euler(m_endRotation), rotationMultiCurveZ.Evaluate(p)).eulerAngles.z;
					trans.rotation = Quaternion.Euler(v2).eulerAngles;
					break;
			}
		}

		protected override bool IsExecuteEventOnSkipped()
		{
			return true;
		}
	}
}
