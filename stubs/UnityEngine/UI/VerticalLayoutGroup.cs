// Stand-in for UnityEngine.UI.VerticalLayoutGroup (the Unity engine is not available here).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
    }
}
