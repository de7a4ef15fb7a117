// Stand-in for the spring bone package's SpringConnection (the package is not available here): a group of bones moved together, kept as values.
using UnityEngine;

namespace Framework.SpringBones
{
    public class SpringConnection : MonoBehaviour
    {
        public SpringBone[] springBones = new SpringBone[0];
        public float dynamicRatio = 1f;
    }
}
