/*
 * Stores a cutscene color gradient: a start color, an end color and a list of timed color
 * divisions. UpdateGradation turns these into a Unity Gradient and caches it in the gradation
 * field. The start color sits at time 0 and the end color at time 1. Each division sits at its
 * time divided by duration/60. Sort orders the divisions by time so the keys can be built in
 * ascending order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



namespace ValdeNor.Cutscene
{
	/// <summary>
	/// Gradation data
	/// </summary>
	[System.Serializable]
	public class GradationData
	{
		[SerializeField] int m_index;

		[SerializeField] string m_label;

		[SerializeField] float m_duration;

		[SerializeField] Color m_color;

		[SerializeField] Color m_endColor;

		[SerializeField] List<ColorDivisionData> m_divisionList;

		[SerializeField] Gradient m_gradation;

		/// <summary>
		/// Defaults are an opaque white start and end color, a duration of 100 and an empty
		/// division list; m_gradation stays null until UpdateGradation runs.
		/// </summary>
		public GradationData()
		{
			m_index = 0;
			m_label = string.Empty;
			m_duration = 100;
			m_color = new Color(1f, 1f, 1f, 1f);
			m_endColor = new Color(1f, 1f, 1f, 1f);
			m_divisionList = new List<ColorDivisionData>();
		}

		/// <summary>
		/// Index
		/// </summary>
		public int index { get{return m_index;} set{ m_index = value;} }

		/// <summary>
		/// Label
		/// </summary>
		public string label { get{return m_label;} set{ m_label = value;} }

		/// <summary>
		/// Duration
		/// </summary>
		public float duration { get{return m_duration;} set{ m_duration = value;} }

		/// <summary>
		/// Color
		/// </summary>
		public Color color { get{return m_color;} set{ m_color = value;} }

		/// <summary>
		/// 终止颜色
		/// </summary>
		public Color endColor { get{return m_endColor;} set{ m_endColor = value;} }
		
		/// <summary>
		/// 颜色分割列表
		/// </summary>
		public List<ColorDivisionData> divisionList { get{return m_divisionList;} set{ m_divisionList = value;} }

		/// <summary>
		/// 颜色渐变数据
		/// </summary>
		public Gradient gradation { get{return m_gradation;} set{ m_gradation = value;} }


		/// <summary>
		/// 更新渐变数据
		/// </summary>
		/// <returns></returns>
		public Gradient UpdateGradation()
		{
			//refresh Gradient
			if(m_gradation != null)
			{
				m_gradation = null;
			}
			
			m_gradation = new Gradient();
			

			GradientColorKey[] gradientColorKey;

			GradientAlphaKey[] gradientAlphaKey;

			int count = 0;
			if(divisionList != null)
			{
				count = divisionList.Count;
			}
			// Two extra keys hold the fixed start and end colors around the divisions, so with
			// three divisions each array has five entries.
			gradientColorKey =  new GradientColorKey[2 + count];
			gradientAlphaKey =  new GradientAlphaKey[2 + count];

			//颜色开始
			gradientColorKey[0].color = color;
			gradientColorKey[0].time = 0f;
			//颜色分割数据列表
			if(divisionList != null)
			{
				// Division times are scaled by duration/60: with duration 120 and a division time
				// of 1, the key lands at 1 / 2 = 0.5 on the 0..1 gradient.
				for(int i = 0 ; i < divisionList.Count ; i ++)
				{
					gradientColorKey[1 + i].color = divisionList[i].color;
					//按照60帧为单位，转换为帧数
					gradientColorKey[1 + i].time =  ((float)divisionList[i].time / (duration / 60));
				}
			}
			//颜色终止
			gradientColorKey[1 + count].color = endColor;
			gradientColorKey[1 + count].time = 1f;

			//透明度开始
			gradientAlphaKey[0].alpha = color.a;
			gradientAlphaKey[0].time = 0f;
			//颜色分割数据列表
			if(divisionList != null)
			{
				for (int i = 0; i < divisionList.Count; i++)
				{
					gradientAlphaKey[1 + i].alpha = divisionList[i].color.a;
					//按照60帧为单位，转换为帧数
					gradientAlphaKey[1 + i].time =  ((float)divisionList[i].time / (duration / 60));
				}
			}
			//颜色终止
			gradientAlphaKey[1 + count].alpha = endColor.a;
			gradientAlphaKey[1 + count].time = 1f;




			// Division keys are written in list order, so call Sort first if their times may be
			// out of order.
			m_gradation.SetKeys(gradientColorKey, gradientAlphaKey);
			
			return m_gradation;

		}

		/// <summary>
		/// Comparison created on first use and shared by all instances, so Sort does not build a
		/// new delegate on each call.
		/// </summary>
		static Comparison<ColorDivisionData> m_onComparison;


		/// <summary>
		/// 根据分割数据的时间(time)进行排序
		/// </summary>
		public void Sort()
		{
			if (divisionList == null || divisionList.Count <= 0)
			{
				return;
			}
			var cash = m_onComparison;
			if (cash == null)
			{
				m_onComparison = cash = new Comparison<ColorDivisionData>(
					(ColorDivisionData a, ColorDivisionData b) =>
					{
						return a.time.CompareTo(b.time);
					});
			}
			divisionList.Sort(cash);
		}
	}
}
