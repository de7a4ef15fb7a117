// Stand-in for UnityEngine.Texture2D (the Unity engine is not available here): a size, no pixels.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        /// <summary>A blank placeholder texture, as Resources or a scene would give for art.</summary>
        private Texture2D() : this(100, 100) { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
