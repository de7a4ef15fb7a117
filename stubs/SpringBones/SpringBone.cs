// Stand-in for the spring bone package's SpringBone (the package is not available here): a swinging bone's settings kept as values; nothing is simulated.
using UnityEngine;

namespace Framework.SpringBones
{
    public class SpringBone : MonoBehaviour
    {
        public Transform childBone;
        public SpringCollider[] colliders = new SpringCollider[0];
        public float stiffnessForce = 0.01f;
        public float dragForce = 0.4f;
        public Vector3 springForce = new Vector3(0f, -0.0001f, 0f);
        public bool checkCollision = true;
        public float radius = 0.05f;
        public FreezeAxis freezeAxis = FreezeAxis.None;
    }
}
