// Stand-in for UnityEngine.LayerMask (the Unity engine is not available here).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A bit mask of layers (bit n = layer n), converting implicitly to and from int. Layer names are
    /// Unity's built-in ones; the project's own layers (set in Unity's tag manager) are not known here,
    /// so NameToLayer gives -1 for them, as Unity does for an undefined name.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        private static readonly string[] layerNames = CreateLayerNames();

        private static string[] CreateLayerNames()
        {
            var names = new string[32];
            for (int i = 0; i < names.Length; i++) names[i] = string.Empty;
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The name of layer 0..31, or an empty string when it has none.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= layerNames.Length) return string.Empty;
            return layerNames[layer];
        }

        /// <summary>The index of the layer with this name, or -1 when there is none.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i] == layerName) return i;
            }
            return -1;
        }

        /// <summary>A mask with the bits of all the named layers set (unknown names are skipped).</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
