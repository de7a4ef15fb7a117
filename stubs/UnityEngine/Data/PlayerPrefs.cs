// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's key-value store: one int, float or string per key, kept in the JSON file
    /// "playerprefs.json" under Application.persistentDataPath. The file is loaded on first use
    /// (and again whenever persistentDataPath changes) and written, through a temporary file, on
    /// every set, delete and Save.
    /// </summary>
    public class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        private enum Kind { Int, Float, String }

        private struct Entry
        {
            public Kind Kind;
            public long Int;
            public float Float;
            public string String;
        }

        private static readonly object gate = new object();
        private static Dictionary<string, Entry> entries;
        private static string loadedFrom;

        // ---- reading ----

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            lock (gate)
                return Store().TryGetValue(key ?? "", out var e) && e.Kind == Kind.Int ? (int)e.Int : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            lock (gate)
                return Store().TryGetValue(key ?? "", out var e) && e.Kind == Kind.Float ? e.Float : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
                return Store().TryGetValue(key ?? "", out var e) && e.Kind == Kind.String ? e.String : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (gate)
                return Store().ContainsKey(key ?? "");
        }

        // ---- writing ----

        public static void SetInt(string key, int value) { Set(key, new Entry { Kind = Kind.Int, Int = value }); }
        public static void SetFloat(string key, float value) { Set(key, new Entry { Kind = Kind.Float, Float = value }); }
        public static void SetString(string key, string value) { Set(key, new Entry { Kind = Kind.String, String = value ?? "" }); }

        public static void DeleteKey(string key)
        {
            lock (gate)
                if (Store().Remove(key ?? "")) Write();
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Store().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Store();
                Write();
            }
        }

        private static void Set(string key, Entry entry)
        {
            lock (gate)
            {
                Store()[key ?? ""] = entry;
                // Unlike Unity, which keeps changes in memory until Save or the application quits,
                // this stub rewrites the whole file on every set, so each SetInt, SetFloat or
                // SetString costs a full serialize and file replace.
                Write();
            }
        }

        /// <summary>Forgets what was loaded, so the next call reads the file again (for Application.Reset and tests).</summary>
        internal static void Unload()
        {
            lock (gate)
            {
                // Unity's public PlayerPrefs has no Unload; this hook only drops the in-memory
                // copy, and the file on disk stays as it is.
                entries = null;
                loadedFrom = null;
            }
        }

        // ---- the file ----

        private static string FilePath() { return Path.Combine(Application.persistentDataPath, FileName); }

        private static Dictionary<string, Entry> Store()
        {
            var path = FilePath();
            if (entries != null && loadedFrom == path) return entries;
            entries = Load(path);
            loadedFrom = path;
            return entries;
        }

        private static Dictionary<string, Entry> Load(string path)
        {
            var result = new Dictionary<string, Entry>(StringComparer.Ordinal);
            if (!File.Exists(path)) return result;
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllBytes(path)))
                {
                    foreach (var section in doc.RootElement.EnumerateObject())
                    {
                        if (section.Value.ValueKind != JsonValueKind.Object) continue;
                        foreach (var p in section.Value.EnumerateObject())
                        {
                            switch (section.Name)
                            {
                                case "int":
                                    if (p.Value.TryGetInt64(out var l)) result[p.Name] = new Entry { Kind = Kind.Int, Int = l };
                                    break;
                                case "float":
                                    if (p.Value.ValueKind == JsonValueKind.Number) result[p.Name] = new Entry { Kind = Kind.Float, Float = (float)p.Value.GetDouble() };
                                    else if (p.Value.ValueKind == JsonValueKind.String && float.TryParse(p.Value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
                                        result[p.Name] = new Entry { Kind = Kind.Float, Float = f };
                                    break;
                                case "string":
                                    if (p.Value.ValueKind == JsonValueKind.String) result[p.Name] = new Entry { Kind = Kind.String, String = p.Value.GetString() };
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                Console.Error.WriteLine("Warning: PlayerPrefs file " + path + " could not be read (" + e.Message + "); starting empty.");
                result.Clear();
            }
            return result;
        }

        private static void Write()
        {
            var path = loadedFrom ?? FilePath();
            var buffer = new MemoryStream();
            using (var w = new Utf8JsonWriter(buffer, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (var kind in new[] { Kind.Int, Kind.Float, Kind.String })
                {
                    w.WriteStartObject(kind == Kind.Int ? "int" : kind == Kind.Float ? "float" : "string");
                    foreach (var pair in entries)
                    {
                        if (pair.Value.Kind != kind) continue;
                        switch (kind)
                        {
                            case Kind.Int: w.WriteNumber(pair.Key, pair.Value.Int); break;
                            case Kind.Float:
                                var f = pair.Value.Float;
                                if (float.IsNaN(f) || float.IsInfinity(f)) w.WriteString(pair.Key, f.ToString("R", CultureInfo.InvariantCulture));
                                else w.WriteNumber(pair.Key, f);
                                break;
                            default: w.WriteString(pair.Key, pair.Value.String); break;
                        }
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            using (var file = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                buffer.Position = 0;
                buffer.CopyTo(file);
                file.Flush(true);
            }
            File.Move(temp, path, true);
        }
    }
}
