/*
 * Stores the three control points of a quadratic Bezier curve and returns the point on it for a
 * parameter t. Points are set through the constructor, or reset with Initialize when an instance
 * is reused. GetPointAtTime reads the public fields on every call, so edits to p0..p2 take effect
 * at once. A private copy of the points is refreshed whenever it no longer matches them.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// ベジェ曲線のデータ
    /// </summary>
    [System.Serializable]
    public class BezierData
    {
        public Vector3 p0; //< ベジェ曲線の制御点0
        public Vector3 p1; //< ベジェ曲線の制御点1
        public Vector3 p2; //< ベジェ曲線の制御点2

        private Vector3 b0 = Vector3.zero;
        private Vector3 b1 = Vector3.zero;
        private Vector3 b2 = Vector3.zero;

        /// <summary>
        /// 指定したパラメータから実体を作る
        /// </summary>
        public BezierData(Vector3 v0, Vector3 v1, Vector3 v2)
        {
            this.p0 = v0;
            this.p1 = v1;
            this.p2 = v2;
        }

        /// <summary>
        /// インスタンス再利用用の初期化
        /// </summary>
        public void Initialize(Vector3 v0, Vector3 v1, Vector3 v2)
        {
            this.p0 = v0;
            this.p1 = v1;
            this.p2 = v2;
        }

        /// <summary>
        /// 時間をベジェ曲線の値に変換
        /// </summary>
        public Vector3 GetPointAtTime(float t)
        {
            CheckConstant(); // パラメータが変更されていないかチェックする
            // Quadratic Bernstein weights per axis: at t = 0.5 they are 0.25, 0.5 and 0.25, so
            // p0=(0,0,0), p1=(2,2,0) and p2=(4,0,0) give (2,1,0). t is not clamped, so values
            // outside 0..1 extrapolate past the end points.
            float x = (1 - t) * (1 - t) * p0.x + 2 * (1 - t) * t * p1.x + t * t * p2.x;
            float y = (1 - t) * (1 - t) * p0.y + 2 * (1 - t) * t * p1.y + t * t * p2.y;
            float z = (1 - t) * (1 - t) * p0.z + 2 * (1 - t) * t * p1.z + t * t * p2.z;
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// パラメータが変更されたかチェックする
        /// </summary>
        private void CheckConstant()
        {
            // Unity's Vector3 inequality compares approximately, so differences below its
            // tolerance do not refresh the copies.
            if(p0 != b0 || p1 != b1 || p2 != b2)
            {
                b0 = this.p0;
                b1 = this.p1;
                b2 = this.p2;
            }
        }
    }
}
