/*
 * Moves a transform entity during a clip from a start position to an end position, optionally
 * through a list of timed waypoints. Without waypoints, OnUpdated lerps from start to end by the
 * elapsed fraction of the clip. With waypoints, it finds the segment that holds the running time,
 * and UpdateData interpolates inside that segment. Each path can be linear, eased by one curve, or
 * eased per axis. OnEnter records the position for OnReverseExit, and OnExit snaps to the end
 * position.
 */
namespace ValdeNor.Cutscene
{
	using UnityEngine;

	using System.Collections.Generic;
	using Utage;
	using CynoTra;

	/// <summary>
	/// 移动行为
	/// </summary>
	public sealed class MovePositionAction : TimelineAction<ITransformEntity>, IAnimationCurve, IDivisionData
	{
		[SerializeField] Vector3 m_position;//起始位置

		[SerializeField] Vector3 m_endPosition;//终止位置

		/// <summary>
		/// Captured in OnEnter and written back in OnReverseExit; not serialized.
		/// </summary>
		Vector3 m_prevPosition;//前一个位置

		//分割数据列表
		[SerializeField] List<MoveDivisionData> m_divisionList;

		[SerializeField] AnimationCurveType m_animationCurve = AnimationCurveType.None;//动画曲线类型

		[SerializeField] AnimationCurve m_singleCurve;//单轴曲线

		[SerializeField] AnimationCurve m_multiCurveX;//X轴曲线

		[SerializeField] AnimationCurve m_multiCurveY;//Y轴曲线

		[SerializeField] AnimationCurve m_multiCurveZ;//Z轴曲线

		//分割数据列表
		public List<MoveDivisionData> divisionList { get{return m_divisionList;} set{ m_divisionList = value;} }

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

		//按索引取分割数据
		public TimelineItemDivisionData this[int index]
		{
			// The indexer and Count read m_divisionList directly, so they need the list to be
			// non-null.
			get { return m_divisionList[index]; }
		}

		//分割数据数量
		public int Count
		{
			get { return m_divisionList.Count; }
		}

		//进入片段
		protected override void OnEnter(ITransformEntity trans)
		{
			m_prevPosition = trans.position;
		}
	
		//逆向进入
		protected override void OnReverseEnter(ITransformEntity trans)
		{}

		//退出片段
		protected override void OnExit(ITransformEntity trans)
		{
			trans.position = m_endPosition;
		}

		//逆向退出
		protected override void OnReverseExit(ITransformEntity trans)
		{
			trans.position = m_prevPosition;
		}

		//每帧的执行逻辑
		protected override void OnUpdated(ITransformEntity trans)
		{
			float p = RunningTime;//当前运行时间
			// p is the running time in clip time units; p2 is the fraction of duration elapsed,
			// used only when there are no waypoints.
			float p2 = p / duration;
			if (m_divisionList != null && m_divisionList.Count > 0)
			{
				float atDuration = 0;
				Vector3 nowPos = m_position;
				Vector3 endPos = m_endPosition;
				AnimationCurveType nowAnimationCurve = AnimationCurveType.None;
				//当前运行时间 小于 分割数据的第一个数据 的时间
				if (p <= m_divisionList[0].time)
				{
					// First segment: from m_position to waypoint 0 over that waypoint's time,
					// shaped by the action's own curve settings rather than the waypoint's.
					atDuration = m_divisionList[0].time;
					endPos = m_divisionList[0].VecValue;
					nowAnimationCurve = m_divisionList[0].animationCurve;
					trans.position = UpdateData(p, atDuration, nowPos, endPos, m_animationCurve, m_singleCurve
					,new AnimationCurve[]{m_multiCurveX,m_multiCurveY,m_multiCurveZ});
					return;
				}
				//当前运行时间 大于等于 分割数据的最后一个数据 的时间
				else if (m_divisionList[m_divisionList.Count - 1].time <= p)
				{
					// Last segment: from the last waypoint to m_endPosition, shaped by that
					// waypoint's curves. atDuration reduces to duration minus the waypoint time,
					// so duration 60 and last time 40 give 20, with local time p - 40.
					int lastIndex = m_divisionList.Count - 1;
					float prevTime = m_divisionList[lastIndex].time;
					MoveDivisionData divData = m_divisionList[lastIndex];
					nowAnimationCurve = m_animationCurve;
					atDuration = prevTime + duration - (divData.time + prevTime);
					nowPos = divData.VecValue;
					trans.position = UpdateData(p - prevTime, atDuration, nowPos, endPos, divData.animationCurve, divData.singleCurve
						,new AnimationCurve[]{divData.multiCurveX,divData.multiCurveY,divData.multiCurveZ});
					return;
				}
				// Here p is strictly between the first and last waypoint times, so the loop always
				// breaks at a later entry. currIdx is the last entry visited at or before p, and
				// nextIdx is the first entry after it. With times 10, 20 and 30 and p = 25,
				// currIdx is 1, nextIdx is 2, atDuration is 10 and the local fraction is 0.5.
				int currIdx = 0;
				int nextIdx = 0;
				//遍历分割数据
				for (int i = 0; i < m_divisionList.Count; i++)
				{
					//当前运行时间 大于等于 分割数据的某次数据 的时间
					if (p >= m_divisionList[i].time)
					{
						currIdx = i;
					}
					else
					{
						nextIdx = i;
						break;
					}
				}
				float prevDuration = m_divisionList[currIdx].time;
				MoveDivisionData currData = m_divisionList[currIdx];
				MoveDivisionData nextData = m_divisionList[nextIdx];
				atDuration = nextData.time - currData.time;
				nowPos = currData.VecValue;
				endPos = nextData.VecValue;
				nowAnimationCurve = currData.animationCurve;
				trans.position = UpdateData(p - prevDuration, atDuration, nowPos, endPos, nowAnimationCurve, currData.singleCurve
					,new AnimationCurve[]{currData.multiCurveX,currData.multiCurveY,currData.multiCurveZ});
				return;
			}
			// No waypoints: the whole clip interpolates from m_position to m_endPosition.
			Vector3 rawData = m_position;
			Vector3 finishData = m_endPosition;
			AnimationCurveType animationCurveType = m_animationCurve;
			AnimationCurve animationCurveSig = m_singleCurve;
			AnimationCurve animationCurveMulX = m_multiCurveX;
			AnimationCurve animationCurveMulY = m_multiCurveY;
			AnimationCurve animationCurveMulZ = m_multiCurveZ;
			switch (animationCurveType)
			{
				case AnimationCurveType.None:
					trans.position = Vector3.Lerp(rawData, finishData, p2);
					break;
				case AnimationCurveType.Single:
					trans.position = Vector3.Lerp(rawData, finishData, animationCurveSig.Evaluate(p2));
					break;
				case AnimationCurveType.Multi:
					// Each axis gets its own curve; all three components of the copied position
					// are overwritten.
					Vector3 rawSource = trans.position;
					rawSource.x = Mathf.Lerp(rawData.x, finishData.x, animationCurveMulX.Evaluate(p2));
					rawSource.y = Mathf.Lerp(rawData.y, finishData.y, animationCurveMulY.Evaluate(p2));
					rawSource.z = Mathf.Lerp(rawData.z, finishData.z, animationCurveMulZ.Evaluate(p2));
					trans.position = rawSource;
					break;
			}
		}

		/// <summary>
		/// Maps a segment's local time to a position with p = runningTime / duration, lerping
		/// startPos to endPos linearly, through the single curve, or per axis with multi[0..2] as
		/// X, Y and Z. Lerp clamps its factor to 0..1.
		/// </summary>
		private Vector3 UpdateData(float runningTime, float duration, Vector3 startPos, Vector3 endPos, AnimationCurveType animationCurve, AnimationCurve single, AnimationCurve[] multi)
		{
			float p = runningTime / duration;
			Vector3 v = Vector3.zero;
			switch (animationCurve)
			{
				case AnimationCurveType.None:
					v = Vector3.Lerp(startPos, endPos, p);
					break;
				case AnimationCurveType.Single:
					v = Vector3.Lerp(startPos, endPos, single.Evaluate(p));
					break;
				case AnimationCurveType.Multi:
					v.x = Mathf.Lerp(startPos.x, endPos.x, multi[0].Evaluate(p));//X
					v.y = Mathf.Lerp(startPos.y, endPos.y, multi[1].Evaluate(p));//Y
					v.z = Mathf.Lerp(startPos.z, endPos.z, multi[2].Evaluate(p));//Z
					break;
			}
			return v;
		}

		protected override bool IsExecuteEventOnSkipped()
		{
			return true;
		}

		//接口属性的实体名称
		string IDivisionData.name
		{
			// Explicit interface member that forwards to the object's own name.
			get { return base.name;}
		}
	}
}
