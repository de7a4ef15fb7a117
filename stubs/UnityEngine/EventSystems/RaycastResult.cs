// Stand-in for UnityEngine.EventSystems.RaycastResult (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>One object a pointer is over; nothing casts rays here, so only the host's taps fill it.</summary>
    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        public bool isValid { get { return m_GameObject != null; } }

        public void Clear()
        {
            this = default(RaycastResult);
        }

        public override string ToString()
        {
            return "Name: " + (m_GameObject == null ? "" : m_GameObject.name) + " screenPosition: " + screenPosition;
        }
    }
}
