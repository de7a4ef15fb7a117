/*
 * Destroys its GameObject m_lifetime seconds after Start, a delay set in the inspector.
 */
using UnityEngine;

namespace ValdeNor.Effects
{
    public class Lifetime : MonoBehaviour
    {
        [SerializeField]
        private float m_lifetime;
        // Use this for initialization
        void Start()
        {
            Destroy(gameObject, m_lifetime);
        }
    }
}
