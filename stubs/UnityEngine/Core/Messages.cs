// Part of the Unity engine stand-in: finds and calls Unity's messages (Awake, Update...) by name
// through reflection, as the engine does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Finds a message by name and exact parameter count, walking base classes up to MonoBehaviour
    /// and caching the result, and logs an exception thrown by the message instead of letting it
    /// escape.
    /// </summary>
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            return cache.GetOrAdd((type, name, argCount), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                {
                    var m = t.GetMethods(Flags).FirstOrDefault(mi => mi.Name == key.Item2 && mi.GetParameters().Length == key.Item3 && !mi.IsGenericMethod);
                    if (m != null) return m;
                }
                return null;
            });
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name, 0) != null; }

        internal static object Send(object target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void SendIfPresent(object target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static IEnumerable<Type> SafeTypes(Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
