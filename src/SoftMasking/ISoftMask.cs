using UnityEngine;

namespace SoftMasking {
    /// <summary>
    /// Soft mask API.
    /// </summary>
    public interface ISoftMask {
        /// <summary>
        /// True if SoftMask is operational.
        /// </summary>
        bool isAlive { get; }

        /// <summary>
        /// True if masking is active.
        /// </summary>
        bool isMaskingEnabled { get; }

        /// <summary>
        /// Get the replacement for given material.
        /// </summary>
        /// <returns>The replacement.</returns>
        /// <param name="original">Source material.</param>
        Material GetReplacement (Material original);

        /// <summary>
        /// Release requested replacement.
        /// </summary>
        /// <param name="replacement">Material obtained from GetReplacement.</param>
        void ReleaseReplacement (Material replacement);

        /// <summary>
        /// Update descedants of given transform.
        /// </summary>
        void UpdateTransformChildren (Transform transform);
    }
}
