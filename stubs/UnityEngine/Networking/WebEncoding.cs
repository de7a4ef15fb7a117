// Stand-in for the URL and form encoding of UnityEngine.WWWTranscoder (the Unity engine is not available here).
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Percent-encoding as Unity does it: bytes outside printable ASCII and the characters
    /// @&amp;;:&lt;&gt;=?"'/\!#%+$,{}|^[]` become %xx (lower-case hex); a space becomes "+" in URLs
    /// and "%20" in data.
    /// </summary>
    internal static class WebEncoding
    {
        private const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
        private const string Hex = "0123456789abcdef";

        internal static string UrlEncode(string s, Encoding e) { return Encode(s, e, "+"); }
        internal static string DataEncode(string s, Encoding e) { return Encode(s, e, "%20"); }

        private static string Encode(string s, Encoding e, string space)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (var b in (e ?? Encoding.UTF8).GetBytes(s))
            {
                if (b == (byte)' ') sb.Append(space);
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(Hex[b >> 4]).Append(Hex[b & 15]);
                else sb.Append((char)b);
            }
            return sb.ToString();
        }

        internal static string UrlDecode(string s, Encoding e)
        {
            if (s == null) return null;
            var enc = e ?? Encoding.UTF8;
            var bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length
                    && byte.TryParse(s.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) { bytes.Add(v); i += 2; }
                else if (c < 128) bytes.Add((byte)c);
                else
                {
                    int n = char.IsHighSurrogate(c) && i + 1 < s.Length ? 2 : 1;
                    bytes.AddRange(enc.GetBytes(s.Substring(i, n)));
                    i += n - 1;
                }
            }
            return enc.GetString(bytes.ToArray());
        }
    }
}
