// Stand-in for UnityEngine.UI.HorizontalLayoutGroup (the Unity engine is not available here).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }
    }
}
