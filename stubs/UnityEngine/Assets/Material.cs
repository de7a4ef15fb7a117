// Stand-in for UnityEngine.Material (the Unity engine is not available here): a shader and the
// property values and keywords set on it, kept in dictionaries.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        /// <summary>A blank placeholder material, as Resources or a scene would give.</summary>
        private Material() : this(Shader.Find("Standard")) { }

        public Material(Shader shader)
        {
            this.shader = shader;
            renderQueue = -1;
        }

        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTexId); } set { SetTextureOffset(MainTexId, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(MainTexId); } set { SetTextureScale(MainTexId, value); } }

        public string[] shaderKeywords
        {
            get { return keywords.ToArray(); }
            set { keywords.Clear(); if (value != null) keywords.UnionWith(value); }
        }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { float v; return floats.TryGetValue(nameID, out v) ? v : 0f; }

        public void SetInt(string name, int value) { SetInt(Shader.PropertyToID(name), value); }
        /// <summary>
        /// Ints are kept apart from floats here, so GetFloat after SetInt on the same name gives 0,
        /// whereas Unity stores an int property as a float and either getter reads it.
        /// </summary>
        public void SetInt(int nameID, int value) { ints[nameID] = value; }
        public int GetInt(string name) { return GetInt(Shader.PropertyToID(name)); }
        public int GetInt(int nameID) { int v; return ints.TryGetValue(nameID, out v) ? v : 0; }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { colors[nameID] = value; }
        /// <summary>The colour set, or white when none was.</summary>
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { Color v; return colors.TryGetValue(nameID, out v) ? v : Color.white; }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { vectors[nameID] = value; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { Vector4 v; return vectors.TryGetValue(nameID, out v) ? v : Vector4.zero; }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { textures[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { Texture v; return textures.TryGetValue(nameID, out v) ? v : null; }

        public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
        public void SetTextureOffset(int nameID, Vector2 value) { offsets[nameID] = value; }
        public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Shader.PropertyToID(name)); }
        public Vector2 GetTextureOffset(int nameID) { Vector2 v; return offsets.TryGetValue(nameID, out v) ? v : Vector2.zero; }

        public void SetTextureScale(string name, Vector2 value) { SetTextureScale(Shader.PropertyToID(name), value); }
        public void SetTextureScale(int nameID, Vector2 value) { scales[nameID] = value; }
        public Vector2 GetTextureScale(string name) { return GetTextureScale(Shader.PropertyToID(name)); }
        public Vector2 GetTextureScale(int nameID) { Vector2 v; return scales.TryGetValue(nameID, out v) ? v : Vector2.one; }

        /// <summary>Takes every property value and keyword of the other material (its shader stays).</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            Copy(mat.floats, floats); Copy(mat.ints, ints); Copy(mat.colors, colors); Copy(mat.vectors, vectors);
            Copy(mat.textures, textures); Copy(mat.offsets, offsets); Copy(mat.scales, scales);
            keywords.Clear();
            keywords.UnionWith(mat.keywords);
            renderQueue = mat.renderQueue;
        }

        private static void Copy<T>(Dictionary<int, T> from, Dictionary<int, T> to)
        {
            to.Clear();
            foreach (var pair in from) to[pair.Key] = pair.Value;
        }
    }
}
