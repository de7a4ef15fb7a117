// Stand-in for UnityEngine.RenderTexture (the Unity engine is not available here): a size and
// format, nothing rendered into it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private RenderTexture() : this(256, 256, 0) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
    }
}
