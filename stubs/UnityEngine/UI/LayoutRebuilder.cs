// Stand-in for UnityEngine.UI.LayoutRebuilder (the Unity engine is not available here): nothing is
// laid out here, so rebuilding does nothing.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        private LayoutRebuilder() { }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }

        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
