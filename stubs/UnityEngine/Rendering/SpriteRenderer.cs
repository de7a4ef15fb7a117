// Stand-in for UnityEngine.SpriteRenderer (the Unity engine is not available here).
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
