// Stand-in for UnityEngine.Networking.UploadHandlerRaw (the Unity engine is not available here).
namespace UnityEngine.Networking
{
    /// <summary>Sends the given bytes as the request body.</summary>
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data == null ? null : (byte[])data.Clone();
        }
    }
}
