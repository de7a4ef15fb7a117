using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 三次ベジェ曲線のデータ
	/// </summary>
	public class CynoTraBezierThread
	{
		public Vector3 p0; //< ベジェ曲線の制御点0
		public Vector3 p1; //< ベジェ曲線の制御点1
		public Vector3 p2; //< ベジェ曲線の制御点2
		public Vector3 p3; //< ベジェ曲線の制御点3

		/// <summary>
		/// 指定したパラメータから実体を作る
		/// </summary>
		public CynoTraBezierThread(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
		{
			Initialize(v0, v1, v2, v3);
		}

		/// <summary>
		/// インスタンス再利用用の初期化
		/// </summary>
		public void Initialize(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
		{
			this.p0 = v0;
			this.p1 = v1;
			this.p2 = v2;
			this.p3 = v3;
		}

		/// <summary>
		/// 時間をベジェ曲線の値に変換
		/// </summary>
		public Vector3 GetPointAtTime(float t)
		{
			// Cubic Bezier: t = 0 gives p0 and t = 1 gives p3; t is not clamped.
			float u = 1 - t;
			return u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
		}
	}
}
