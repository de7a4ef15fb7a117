// Stand-in for UnityEngine.Renderer (the Unity engine is not available here): materials and
// sorting kept as values; nothing is drawn. As in Unity, material and materials give this
// renderer its own copies of the shared materials.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private readonly HashSet<Material> ownCopies = new HashSet<Material>();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }

        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of the first material (a new one when there is none).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = OwnCopy(m_Materials[0]);
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
                if (value != null) ownCopies.Add(value);
            }
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = OwnCopy(m_Materials[i]);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                foreach (var m in m_Materials.Where(m => m != null)) ownCopies.Add(m);
            }
        }

        private Material OwnCopy(Material shared)
        {
            if (shared != null && ownCopies.Contains(shared)) return shared;
            var copy = shared == null ? new Material(Shader.Find("Standard")) : new Material(shared) { name = shared.name + " (Instance)" };
            ownCopies.Add(copy);
            return copy;
        }
    }
}
