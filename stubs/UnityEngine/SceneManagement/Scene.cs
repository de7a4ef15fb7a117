// Stand-in for UnityEngine.SceneManagement.Scene (the Unity engine is not available here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly SceneRecord record;
        internal Scene(SceneRecord record) { this.record = record; }

        public string name { get { return record == null ? null : record.name; } }
        /// <summary>
        /// Built from the name under Assets/Scenes, where Unity gives the scene file's real path.
        /// </summary>
        public string path { get { return record == null ? null : "Assets/Scenes/" + record.name + ".unity"; } }
        public int handle { get { return record == null ? 0 : record.handle; } }
        /// <summary>
        /// Always -1 here, where Unity gives the scene's build settings index.
        /// </summary>
        public int buildIndex { get { return -1; } }
        public bool isLoaded { get { return record != null && record.isLoaded; } }
        public int rootCount { get { return record == null ? 0 : record.roots.Count(g => g != null); } }
        public bool IsValid() { return record != null; }

        public GameObject[] GetRootGameObjects()
        {
            if (record == null) throw new System.ArgumentException("The scene is invalid.");
            return record.roots.Where(g => g != null).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }

        public static bool operator ==(Scene a, Scene b) { return a.record == b.record; }
        public static bool operator !=(Scene a, Scene b) { return a.record != b.record; }
        public override bool Equals(object other) { return other is Scene s && s.record == record; }
        public override int GetHashCode() { return handle; }
    }
}
