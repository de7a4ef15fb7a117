// Stand-in for UnityEngine.WWWForm (the Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// Form fields for a POST: application/x-www-form-urlencoded ("a=1&amp;b=2", URL-encoded as
    /// Unity does) while it holds only text fields, multipart/form-data once it holds binary data.
    /// </summary>
    public class WWWForm
    {
        private readonly List<string> names = new List<string>();
        private readonly List<byte[]> values = new List<byte[]>();
        private readonly List<string> fileNames = new List<string>();
        private readonly List<string> types = new List<string>();
        private readonly string boundary;
        private bool containsFiles;

        public WWWForm()
        {
            var random = new System.Random();
            var chars = new char[40];
            const string alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            for (int i = 0; i < chars.Length; i++) chars[i] = alphabet[random.Next(alphabet.Length)];
            boundary = new string(chars);
        }

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

        public void AddField(string fieldName, string value, Encoding e)
        {
            names.Add(fieldName);
            values.Add((e ?? Encoding.UTF8).GetBytes(value ?? ""));
            fileNames.Add(null);
            types.Add("text/plain; charset=\"" + (e ?? Encoding.UTF8).WebName + "\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            names.Add(fieldName);
            values.Add(contents ?? new byte[0]);
            fileNames.Add(fileName ?? fieldName + ".dat");
            types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var result = new Dictionary<string, string>();
                result["Content-Type"] = containsFiles
                    ? "multipart/form-data; boundary=\"" + boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                var output = new MemoryStream();
                if (!containsFiles)
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        if (i > 0) Write(output, "&");
                        Write(output, WebEncoding.UrlEncode(names[i], Encoding.UTF8));
                        Write(output, "=");
                        // The stored bytes are decoded as UTF-8 before URL encoding, so a field
                        // added with another Encoding loses its bytes here, unlike Unity, which
                        // percent-encodes the stored bytes as they are.
                        Write(output, WebEncoding.UrlEncode(Encoding.UTF8.GetString(values[i]), Encoding.UTF8));
                    }
                    return output.ToArray();
                }
                for (int i = 0; i < names.Count; i++)
                {
                    Write(output, "--" + boundary + "\r\n");
                    Write(output, "Content-Type: " + types[i] + "\r\n");
                    // Field names and file names go out as raw UTF-8 here; Unity rewrites those
                    // that are not plain 7-bit ASCII in MIME quoted-printable form.
                    Write(output, "Content-disposition: form-data; name=\"" + names[i] + "\"");
                    if (fileNames[i] != null) Write(output, "; filename=\"" + fileNames[i] + "\"");
                    Write(output, "\r\n\r\n");
                    output.Write(values[i], 0, values[i].Length);
                    Write(output, "\r\n");
                }
                Write(output, "--" + boundary + "--\r\n");
                return output.ToArray();
            }
        }

        private static void Write(Stream s, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
        }
    }
}
