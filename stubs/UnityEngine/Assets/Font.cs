// Stand-in for UnityEngine.Font (the Unity engine is not available here): a name, no glyphs.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }
    }
}
