// Part of the Unity engine stand-in: what the Unity player does as the host. The player program
// and the tests start the engine with a first scene, run frames on virtual time, and change focus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static Assembly[] gameAssemblies = new Assembly[0];

        /// <summary>Scene names whose controller class has another name.</summary>
        public static readonly Dictionary<string, Type> SceneControllers = new Dictionary<string, Type>();

        /// <summary>Raised for every exception the engine logs (a message or coroutine that threw).</summary>
        public static event Action<Exception> ExceptionLogged;

        public static float FrameStep { get { return EngineLoop.FrameStep; } set { EngineLoop.FrameStep = value; } }

        internal static event Action Resetting;

        internal static void RaiseException(Exception e) { ExceptionLogged?.Invoke(e); }

        /// <summary>Starts the engine as the player would: the BeforeSceneLoad methods, then the first scene.</summary>
        public static void Start(string firstScene, params Assembly[] assemblies)
        {
            Reset();
            gameAssemblies = assemblies;
            RunInitializeMethods(RuntimeInitializeLoadType.SubsystemRegistration);
            RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.LoadNow(firstScene, LoadSceneMode.Single);
            RunInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>Destroys every object and clears the engine's state, for a new start in the same process.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.AllLive().Where(g => g.transform.parent == null).ToList()) EngineLoop.DestroyNow(go);
            GameObject.ForgetAll();
            EngineLoop.Reset();
            SceneManager.Reset();
            Resetting?.Invoke();
        }

        /// <summary>Scene loads, web requests and other operations not finished yet.</summary>
        public static int PendingWork { get { return EngineLoop.PendingWork; } }

        public static void Step() { EngineLoop.Step(); }
        public static void RunFrames(int count) { for (int i = 0; i < count; i++) EngineLoop.Step(); }

        /// <summary>Runs frames until the given virtual seconds have passed.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1e-5f) EngineLoop.Step();
        }

        /// <summary>Runs frames until the condition holds or the virtual time limit passes; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                EngineLoop.Step();
            }
            return true;
        }

        /// <summary>The application gains or loses focus: OnApplicationFocus and OnApplicationPause to every active behaviour.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (var go in GameObject.AllLive().Where(g => g.activeInHierarchy).ToList())
                foreach (var c in go.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
                {
                    Messages.Send(c, "OnApplicationFocus", focus);
                    Messages.Send(c, "OnApplicationPause", !focus);
                }
        }

        internal static IEnumerable<Type> GameTypes()
        {
            var assemblies = gameAssemblies.Length > 0 ? gameAssemblies : AppDomain.CurrentDomain.GetAssemblies();
            return assemblies.Where(a => !a.IsDynamic && a != typeof(Object).Assembly).SelectMany(Messages.SafeTypes);
        }

        internal static Type ControllerType(string sceneName)
        {
            if (SceneControllers.TryGetValue(sceneName, out var type)) return type;
            var candidates = GameTypes().Where(t => t.Name == sceneName && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            return candidates.FirstOrDefault();
        }

        private static void RunInitializeMethods(RuntimeInitializeLoadType when)
        {
            foreach (var t in GameTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attr != null && attr.loadType == when && m.GetParameters().Length == 0) m.Invoke(null, null);
                }
        }
    }
}
