// Stand-in for UnityEngine.Avatar (the Unity engine is not available here).
namespace UnityEngine
{
    public class Avatar : Object
    {
        private Avatar() { }
    }
}
