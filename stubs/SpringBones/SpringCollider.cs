// Stand-in for the spring bone package's SpringCollider (the package is not available here): a capsule's size kept as values.
using UnityEngine;

namespace Framework.SpringBones
{
    public class SpringCollider : MonoBehaviour
    {
        public float radius = 0.1f;
        public float length;
    }
}
