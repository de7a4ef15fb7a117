// Stand-in for UnityEngine.LineRenderer (the Unity engine is not available here): the points kept
// as values.
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        /// <summary>How many points the line has; a change keeps the first ones.</summary>
        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) throw new ArgumentOutOfRangeException("index");
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Length) throw new ArgumentOutOfRangeException("index");
            return positions[index];
        }
    }
}
