/*
 * Swaps a material on a TextMeshPro/ shader for a new material on the matching Soft Mask/ shader,
 * with its properties copied over, so TextMeshPro/X becomes Soft Mask/TextMeshPro/X.
 */
using UnityEngine;

namespace SoftMasking.TextMeshPro {
    [GlobalMaterialReplacerAttribute]
    public class MaterialReplacer : IMaterialReplacer {
        public int order { get { return  10;  } }
        public Material Replace (Material material)
        {
            if (material && material.shader && material.shader.name.StartsWith ("TextMeshPro/"))
            {
                var shader = Shader.Find ("Soft Mask/" + material.shader.name);
                if (shader)
                {
                    var result = new Material (shader);
                    result.CopyPropertiesFromMaterial (material);
                    return result;
                }
            }
            // Null means no replacement.
            return null;
        }
    }
}
