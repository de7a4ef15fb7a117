namespace SoftMasking {
    using System;
    using UnityEngine;

    /// <summary>
    /// Marks class to be used as global material replacer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GlobalMaterialReplacerAttribute : Attribute {
    }
}
