/*
 * Rotates a transform entity over a clip by interpolating its Euler angles component by component
 * between a start and an end rotation. The interpolation is linear, follows one shared curve, or
 * uses a separate curve per axis. OnEnter saves the current rotation for OnReverseExit, and OnExit
 * snaps to the end rotation.
 */
namespace ValdeNor.Cutscene
{
	using UnityEngine;

	using Utage;
	using CynoTra;

	public sealed class RotationAction : TimelineAction<ITransformEntity>,IAnimationCurve
	{
		[SerializeField] Vector3 m_rotation;//起始旋转量

		[SerializeField] Vector3 m_endRotation;//终止旋转量

		/// <summary>
		/// Captured in OnEnter and restored in OnReverseExit; not serialized.
		/// </summary>
		Vector3 m_prevRotation;//前一个旋转量

		/// <summary>
		/// Selects which curve fields OnUpdated reads; the others are ignored.
		/// </summary>
		[SerializeField] AnimationCurveType m_animationCurve = AnimationCurveType.None;//动画曲线类型

		[SerializeField] AnimationCurve m_singleCurve;//单轴曲线

		[SerializeField] AnimationCurve m_multiCurveX;//X轴曲线

		[SerializeField] AnimationCurve m_multiCurveY;//Y轴曲线

		[SerializeField] AnimationCurve m_multiCurveZ;//Z轴曲线

		//动画曲线类型
		public AnimationCurveType animationCurve  { get{return m_animationCurve;} set{ m_animationCurve = value;} }

		//单轴曲线
		public AnimationCurve singleCurve  { get{return m_singleCurve;} set{ m_singleCurve = value;} }

		//多轴曲线 X
		public AnimationCurve multiCurveX  { get{return m_multiCurveX;} set{ m_multiCurveX = value;} }

		//多轴曲线 Y
		public AnimationCurve multiCurveY  { get{return m_multiCurveY;} set{ m_multiCurveY = value;} }

		//多轴曲线 Z
		public AnimationCurve multiCurveZ  { get{return m_multiCurveZ;} set{ m_multiCurveZ = value;} }


		//进入片段
		protected override void OnEnter(ITransformEntity trans)
		{
			m_prevRotation = trans.rotation;
		}
	
		//逆向进入
		protected override void OnReverseEnter(ITransformEntity trans)
		{}

		//退出片段
		protected override void OnExit(ITransformEntity trans)
		{
			trans.rotation = m_endRotation;
		}

		//逆向退出
		protected override void OnReverseExit(ITransformEntity trans)
		{
			trans.rotation = m_prevRotation;
		}

		//每帧的执行逻辑
		protected override void OnUpdated(ITransformEntity trans)
		{
			// Angles are lerped as plain numbers, so going from 0 to 350 on an axis passes 175 at
			// p = 0.5 rather than 355.
			float p = RunningTime / duration;
			switch (m_animationCurve)
			{
				case AnimationCurveType.None:
					trans.rotation = Vector3.Lerp(m_rotation, m_endRotation, p);
					break;
				case AnimationCurveType.Single:
					trans.rotation = Vector3.Lerp(m_rotation, m_endRotation, m_singleCurve.Evaluate(p));
					break;
				case AnimationCurveType.Multi:
					trans.rotation = new Vector3(
						Mathf.Lerp(m_rotation.x, m_endRotation.x, m_multiCurveX.Evaluate(p)),
						Mathf.Lerp(m_rotation.y, m_endRotation.y, m_multiCurveY.Evaluate(p)),
						Mathf.Lerp(m_rotation.z, m_endRotation.z, m_multiCurveZ.Evaluate(p)));
					break;
			}
		}

		protected override bool IsExecuteEventOnSkipped()
		{
			return true;
		}
	}
}
