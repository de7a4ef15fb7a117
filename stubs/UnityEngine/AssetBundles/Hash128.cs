// Stand-in for UnityEngine.Hash128 (the Unity engine is not available here).
using System;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// A 128-bit hash, written as 32 lowercase hex digits (the form an asset bundle manifest lists).
    /// The default value is not valid.
    /// </summary>
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        private ulong u64_0;
        private ulong u64_1;

        public bool isValid { get { return u64_0 != 0 || u64_1 != 0; } }

        /// <summary>Reads up to 32 hex digits, byte by byte in the order ToString writes them; a shorter string leaves the rest zero.</summary>
        public static Hash128 Parse(string hashString)
        {
            var bytes = new byte[16];
            if (!string.IsNullOrEmpty(hashString))
            {
                for (int i = 0; i < 16 && i * 2 + 1 < hashString.Length; i++)
                {
                    byte b;
                    if (!byte.TryParse(hashString.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b)) break;
                    bytes[i] = b;
                }
            }
            var hash = new Hash128();
            hash.u64_0 = BitConverter.ToUInt64(bytes, 0);
            hash.u64_1 = BitConverter.ToUInt64(bytes, 8);
            return hash;
        }

        public override string ToString()
        {
            var text = new StringBuilder(32);
            foreach (var b in BitConverter.GetBytes(u64_0)) text.Append(b.ToString("x2"));
            foreach (var b in BitConverter.GetBytes(u64_1)) text.Append(b.ToString("x2"));
            return text.ToString();
        }

        public bool Equals(Hash128 other) { return u64_0 == other.u64_0 && u64_1 == other.u64_1; }
        public override bool Equals(object obj) { return obj is Hash128 other && Equals(other); }
        public override int GetHashCode() { return u64_0.GetHashCode() ^ (u64_1.GetHashCode() * 397); }

        public static bool operator ==(Hash128 hash1, Hash128 hash2) { return hash1.Equals(hash2); }
        public static bool operator !=(Hash128 hash1, Hash128 hash2) { return !hash1.Equals(hash2); }
    }
}
