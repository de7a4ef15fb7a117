using System;
using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 插值数据
	/// </summary>
	[Serializable]
	public struct InterpolateData
	{
		//起始值（比如，起始透明度为 from = 1f）
		public float from;
		//终止值（比如，终止透明度为 to = 1f）
		public float to;
		/// <summary>
		/// 进行插值
		/// </summary>
		/// <param name="t">插值系数</param>
		/// <returns></returns>
		public float Evaluate( float t )
		{
			//插值过程
			return Mathf.Lerp( from , to , t );
		}

	}
}
