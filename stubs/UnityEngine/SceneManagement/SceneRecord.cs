// Part of the Unity engine stand-in: the state of one loaded scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal class SceneRecord
    {
        private static int nextHandle = 1;
        internal readonly int handle = nextHandle++;
        internal readonly string name;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool isLoaded = true;

        internal SceneRecord(string name) { this.name = name; }
    }
}
