// Part of the Unity engine stand-in: what a scene or prefab file would hold. Copies serialized
// fields for Instantiate, and fills the inspector fields of a scene's controller with placeholder
// objects, since no scene or prefab files exist here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedData
    {
        internal const int FillDepth = 7;
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            // Compiler-generated backing fields are skipped here even when they carry [field:
            // SerializeField], whereas Unity serializes them.
            if (f.Name.Contains("<")) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && !EngineBase(t); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(Flags)).Where(IsSerialized);
        }

        private static bool EngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        internal static IEnumerable<Type> RequiredComponents(Type type)
        {
            return type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
                .SelectMany(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 }).Where(t => t != null);
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null string, array, list or [Serializable] class value stays null in the copy
            // here, whereas Unity's serialization gives the clone an empty string, an empty
            // collection or a new instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 8) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (IsSerializableClass(type))
            {
                var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true);
                foreach (var f in SerializedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Fills each null serialized field as a scene file would: a component on a new child named
        /// after the field, a GameObject child, a blank asset; empty arrays and lists, "" for strings,
        /// new serializable classes. Never with the component's own class, to a bounded depth.
        /// </summary>
        internal static void Fill(Component owner, int depth)
        {
            if (owner.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (var f in SerializedFields(owner.GetType()))
            {
                var current = f.GetValue(owner);
                if (current is Object existing && existing != null) continue;
                if (current is Array slots && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                {
                    // An array the code sized: the scene filled each of its slots.
                    for (int i = 0; i < slots.Length; i++)
                        if (!(slots.GetValue(i) is Object slot && slot != null)) slots.SetValue(Placeholder(owner, f.FieldType.GetElementType(), f.Name + i, depth, 0), i);
                    continue;
                }
                if (current != null && !(current is Object)) continue;
                var value = Placeholder(owner, f.FieldType, f.Name, depth, 0);
                if (value != null) f.SetValue(owner, value);
            }
        }

        private static object Placeholder(Component owner, Type type, string fieldName, int depth, int valueDepth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (IsSerializableClass(type))
            {
                if (valueDepth > 3 || type.GetConstructor(Type.EmptyTypes) == null && type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                var instance = Activator.CreateInstance(type, true);
                foreach (var f in SerializedFields(type))
                    if (f.GetValue(instance) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                        f.SetValue(instance, Placeholder(owner, f.FieldType, f.Name, depth, valueDepth + 1));
                return instance;
            }
            if (!typeof(Object).IsAssignableFrom(type) || depth >= FillDepth) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type == typeof(UI.Graphic)) type = typeof(UI.Image); // a scene's Graphic field holds an Image
                if (typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(Object).Assembly)
                {
                    // A reference of the game's own type up the hierarchy (the object's own parts or a parent's) points there.
                    for (var t = owner.transform; t != null; t = t.parent)
                        foreach (var c in t.gameObject.components)
                            if (c != owner && type.IsInstanceOfType(c)) return c;
                }
                if (type.IsAbstract || type.IsGenericTypeDefinition || owner.GetType() == type) return null;
                bool asPrefab = System.Text.RegularExpressions.Regex.IsMatch(fieldName, "(?i)prefab|pref(s)?$");
                bool asAsset = asPrefab || owner.gameObject.isAsset;
                if (asAsset) EngineLoop.AssetDepth++;
                try
                {
                    var child = new GameObject(fieldName.TrimStart('_'));
                    child.isPlaceholder = true;
                    if (!asPrefab) child.transform.SetParent(owner.transform, false);
                    if (type == typeof(GameObject)) return child;
                    if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
                    foreach (var required in RequiredComponents(type)) if (child.GetComponent(required) == null) child.AddComponentRaw(required);
                    var component = child.AddComponentRaw(type);
                    Fill(component, depth + 1);
                    return component;
                }
                finally { if (asAsset) EngineLoop.AssetDepth--; }
            }
            if (type.IsAbstract) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) { var so = ScriptableObject.CreateInstance(type); so.name = fieldName; return so; }
            try { var asset = (Object)Activator.CreateInstance(type, true); asset.name = fieldName; return asset; }
            catch (MissingMethodException) { return null; }
        }
    }
}
