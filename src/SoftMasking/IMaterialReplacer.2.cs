using UnityEngine;

namespace SoftMasking {
    /// <summary>
    /// Replaces masked materials with ours.
    /// Implemented by <see cref="SoftMask" />
    /// and <see cref="SoftMaskable" /> components.
    /// </summary>
    public interface IMaterialReplacer {
        /// <summary>
        /// This replacer's order in the stack. Lower order replacers go first.
        /// </summary>
        int order { get; }

        /// <summary>
        /// Replace source material with ours.
        /// </summary>
        /// <param name="material">Source material.</param>
        /// <returns>Replacement to use or null if nothing to replace.</returns>
        Material Replace (Material material);
    }
}
