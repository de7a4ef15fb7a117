// Stand-in for UnityEngine.GameObject (the Unity engine is not available here): components,
// activation with Unity's messages, hierarchy cloning and scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every non-asset object in a static list and in its scene's root list, and builds,
    /// activates, clones and destroys hierarchies for the other stub classes; a placeholder, unlike
    /// anything in Unity, creates a component it is asked for and lacks.
    /// </summary>
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        internal SceneRecord sceneRecord;
        /// <summary>A prefab or other asset: never part of a scene, gets no messages.</summary>
        internal bool isAsset;
        /// <summary>
        /// Made in place of a scene or prefab file's object (an inspector field, a Resources prefab,
        /// or a clone of one): asked for a component it lacks, it gains it, as the file would have held it.
        /// </summary>
        internal bool isPlaceholder;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = EngineLoop.AssetDepth > 0;
            // Every object gets a RectTransform, where Unity gives a plain Transform to all but UI
            // objects.
            var t = new RectTransform();
            t.gameObject = this;
            this.components.Add(t);
            if (!isAsset)
            {
                all.Add(this);
                sceneRecord = SceneManager.ActiveRecord;
                sceneRecord.roots.Add(this);
            }
            foreach (var type in components) AddComponent(type);
        }

        internal static IEnumerable<GameObject> AllLive() { return all.Where(go => !go.destroyed).ToList(); }
        internal static void ForgetAll() { all.Clear(); }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) { return tag == t; }
        public bool isStatic { get; set; }
        public Scene scene { get { var root = transform.root.gameObject; return new Scene(root.sceneRecord); } }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active) return false;
                var p = transform.parent;
                return p == null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = SnapshotActive();
            active = value;
            ApplyActivation(before);
        }

        private List<GameObject> Hierarchy()
        {
            var list = new List<GameObject> { this };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform) list.Add(child.gameObject);
            return list;
        }

        private Dictionary<GameObject, bool> SnapshotActive()
        {
            return Hierarchy().ToDictionary(go => go, go => go.activeInHierarchy);
        }

        private static void ApplyActivation(Dictionary<GameObject, bool> before)
        {
            foreach (var pair in before)
            {
                var go = pair.Key;
                bool now = go.activeInHierarchy;
                if (now == pair.Value) continue;
                if (now) go.RunActivation();
                else go.RunDeactivation();
            }
        }

        /// <summary>Awake (once) and OnEnable for every component of this object.</summary>
        internal void RunActivation()
        {
            if (EngineLoop.Suspended > 0 || !activeInHierarchy) return;
            foreach (var c in components.ToList())
            {
                if (destroyed || !activeInHierarchy) return;
                c.Wake();
            }
        }

        internal void RunDeactivation()
        {
            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c is Behaviour b) b.CallDisable();
            }
        }

        /// <summary>Runs the messages of a hierarchy built while suspended (a clone or a loaded scene).</summary>
        internal void Activate()
        {
            foreach (var go in Hierarchy()) go.RunActivation();
        }

        internal void MoveToScene(SceneRecord record)
        {
            if (sceneRecord != null) sceneRecord.roots.Remove(this);
            sceneRecord = record;
            if (record != null && transform.parent == null && !record.roots.Contains(this)) record.roots.Add(this);
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            GameObject copy;
            EngineLoop.Suspended++;
            try
            {
                copy = new GameObject(name);
                map[this] = copy;
                copy.active = active;
                copy.isPlaceholder = isPlaceholder;
                copy.layer = layer;
                copy.tag = tag;
                map[transform] = copy.transform;
                for (int i = 1; i < components.Count; i++)
                {
                    var c = components[i];
                    var clone = copy.AddComponentRaw(c.GetType());
                    map[c] = clone;
                }
                foreach (Transform child in transform)
                {
                    var childCopy = child.gameObject.CloneHierarchy(map);
                    childCopy.transform.SetParent(copy.transform, false);
                }
                Transform.CopyLocal(transform, copy.transform);
            }
            finally { EngineLoop.Suspended--; }
            return copy;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (var required in SerializedData.RequiredComponents(componentType))
                if (GetComponent(required) == null) AddComponent(required);
            var c = AddComponentRaw(componentType);
            if (!isAsset && EngineLoop.Suspended == 0 && activeInHierarchy) c.Wake();
            return c;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c) { components.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            if (destroyed) return null;
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // A placeholder adds, fills and activates the missing component instead of returning
            // null as Unity does.
            return isPlaceholder ? GrowComponent(type) : null;
        }

        private Component GrowComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsGenericTypeDefinition) return null;
            if (!isAsset) EngineLoop.Suspended++;
            Component c;
            try
            {
                foreach (var required in SerializedData.RequiredComponents(type)) if (GetComponent(required) == null) AddComponentRaw(required);
                if (isAsset) EngineLoop.AssetDepth++;
                try { c = AddComponentRaw(type); SerializedData.Fill(c, 1); }
                finally { if (isAsset) EngineLoop.AssetDepth--; }
            }
            finally { if (!isAsset) EngineLoop.Suspended--; }
            if (!isAsset) Activate();
            return c;
        }
        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault() ?? (isPlaceholder ? GrowComponent(type) : null);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<object>().Select(c => (T)c).ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            foreach (var go in Hierarchy())
            {
                if (!includeInactive && !go.activeInHierarchy && !go.isAsset) continue;
                if (!includeInactive && go.isAsset && !go.activeSelf) continue;
                result.AddRange(go.GetComponents(type));
            }
            return result.ToArray();
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// Inactive parents are searched too, while Unity's overload without includeInactive skips
        /// inactive objects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        /// <summary>
        /// includeInactive is ignored and inactive objects always count, unlike Unity, which leaves
        /// them out by default.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        /// <summary>
        /// A message that no component handles passes silently, where Unity's default requires a
        /// receiver and logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToList())
                Messages.Send(c, methodName, value == null ? new object[0] : new[] { value });
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in AllLive().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllLive().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// An undefined tag simply finds nothing here, while Unity throws for it.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return AllLive().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return AllLive().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

        internal void DestroyHierarchy()
        {
            foreach (Transform child in transform.Cast<Transform>().ToList()) child.gameObject.DestroyHierarchy();
            bool wasActive = activeInHierarchy;
            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (wasActive && c is Behaviour b) b.CallDisable();
                c.CallDestroy();
            }
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            if (transform.parent != null) transform.DetachFromParent();
            if (sceneRecord != null) sceneRecord.roots.Remove(this);
            all.Remove(this);
        }
    }
}
