// Stand-in for UnityEngine.AnimatorStateInfo (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>The state an Animator layer plays and how far it has played.</summary>
    public struct AnimatorStateInfo
    {
        private int m_FullPath;
        private int m_Name;
        private float m_NormalizedTime;
        private float m_Length;
        private float m_Speed;
        private bool m_Loop;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length, float speed, bool loop)
        {
            m_FullPath = fullPathHash;
            m_Name = shortNameHash;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
            m_Speed = speed;
            m_Loop = loop;
        }

        /// <summary>True when the name (short, or the full path such as "Base Layer.Open") is the state's.</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }

        public bool IsTag(string tag) { return false; }

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public int nameHash { get { return m_FullPath; } }
        public int tagHash { get { return 0; } }

        /// <summary>Plays done: 0 at the start, 1 at the end of the first play, rising on after.</summary>
        public float normalizedTime { get { return m_NormalizedTime; } }

        /// <summary>The state's duration in seconds.</summary>
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return m_Loop; } }
    }
}
