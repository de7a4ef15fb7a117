// Stand-in for UnityEngine.Networking.DownloadHandlerTexture (the Unity engine is not available here).
namespace UnityEngine.Networking
{
    /// <summary>
    /// Keeps the response body (data) and gives a placeholder Texture2D sized from the image's
    /// PNG or JPEG header (ImageConversion.LoadImage); no pixels are decoded.
    /// </summary>
    public sealed class DownloadHandlerTexture : DownloadHandlerBuffer
    {
        private readonly bool readable;
        private Texture2D made;

        public DownloadHandlerTexture() : this(true) { }

        public DownloadHandlerTexture(bool readable) { this.readable = readable; }

        public Texture2D texture
        {
            get
            {
                if (made == null)
                {
                    made = new Texture2D(2, 2);
                    var bytes = Bytes();
                    if (bytes != null && bytes.Length > 0) made.LoadImage(bytes, !readable);
                }
                return made;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return UnityWebRequest.CheckedDownloadHandler<DownloadHandlerTexture>(www).texture;
        }
    }
}
