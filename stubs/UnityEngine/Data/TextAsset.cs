// Stand-in for UnityEngine.TextAsset (the Unity engine is not available here).
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary file as an asset: its raw bytes, and those bytes read as UTF-8 text.</summary>
    public class TextAsset : Object
    {
        // Serialized so that Instantiate copies them.
        [SerializeField] private byte[] content;
        [SerializeField] private string decoded;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            decoded = text ?? "";
            content = Encoding.UTF8.GetBytes(decoded);
        }

        /// <summary>An asset holding the given bytes, as Resources makes one from a file.</summary>
        internal TextAsset(byte[] bytes, string name)
        {
            content = bytes ?? new byte[0];
            this.name = name;
        }

        public string text
        {
            get
            {
                if (decoded == null)
                {
                    // UTF-8, without a byte order mark if the file has one.
                    int skip = content.Length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF ? 3 : 0;
                    decoded = Encoding.UTF8.GetString(content, skip, content.Length - skip);
                }
                return decoded;
            }
        }

        public byte[] bytes { get { return (byte[])content.Clone(); } }

        public long dataSize { get { return content.Length; } }

        public override string ToString() { return text; }
    }
}
