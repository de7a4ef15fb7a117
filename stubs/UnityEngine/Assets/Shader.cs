// Stand-in for UnityEngine.Shader (the Unity engine is not available here): a name; property
// names map to stable ids.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader() { }

        /// <summary>The shader of that name (every name is found here).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (shaders)
            {
                Shader shader;
                if (!shaders.TryGetValue(name, out shader) || shader == null) shaders[name] = shader = new Shader { name = name };
                return shader;
            }
        }

        /// <summary>The same id for the same name, a different one for each name.</summary>
        public static int PropertyToID(string name)
        {
            lock (propertyIds)
            {
                int id;
                if (!propertyIds.TryGetValue(name ?? string.Empty, out id)) propertyIds[name ?? string.Empty] = id = propertyIds.Count + 1;
                return id;
            }
        }
    }
}
