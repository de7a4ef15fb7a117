// Part of the Unity engine stand-in: the player loop. One frame advances virtual time by a fixed
// step and runs Start, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines and the
// deferred destruction, in Unity's order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Drives virtual frames for the other stub classes, which register behaviours, coroutines,
    /// operations and destructions here; Reset clears all of that shared state together with Time.
    /// </summary>
    internal static class EngineLoop
    {
        internal class Invocation
        {
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal static int Suspended;
        internal static int AssetDepth;
        internal static float FrameStep = 1f / 60f;

        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly HashSet<Behaviour> registered = new HashSet<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static readonly List<Func<bool>> polls = new List<Func<bool>>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

        /// <summary>
        /// Work outside the engine (a web request in flight). While any is pending, a frame waits
        /// up to this many wall-clock milliseconds for it, so virtual time does not race ahead of
        /// the answer.
        /// </summary>
        internal const int ExternalWaitMilliseconds = 20;
        private static readonly List<System.Threading.Tasks.Task> externalWork = new List<System.Threading.Tasks.Task>();

        /// <summary>Scene loads, web requests and other operations not finished yet.</summary>
        internal static int PendingWork
        {
            get
            {
                lock (externalWork) return operations.Count(op => !op.isDone) + externalWork.Count(t => !t.IsCompleted);
            }
        }

        internal static void Track(System.Threading.Tasks.Task work) { lock (externalWork) externalWork.Add(work); }

        internal static void Register(Behaviour b) { if (registered.Add(b)) behaviours.Add(b); }
        internal static void AddCoroutine(Coroutine c) { coroutines.Add(c); }
        internal static void AddOperation(AsyncOperation op) { operations.Add(op); }
        internal static void AddPoll(Func<bool> donePerFrame) { polls.Add(donePerFrame); }
        internal static void ScheduleDestroy(Object obj, float due) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, due)); }

        internal static void Reset()
        {
            lock (externalWork) externalWork.Clear();
            behaviours.Clear(); registered.Clear(); coroutines.Clear(); operations.Clear(); polls.Clear(); destroyQueue.Clear();
            Suspended = 0; AssetDepth = 0;
            Time.frames = 0; Time.scaledNow = 0; Time.unscaledNow = 0; Time.lastDelta = 0; Time.lastUnscaledDelta = 0; Time.timeScale = 1f; Time.levelLoadTime = 0;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) { go.DestroyHierarchy(); return; }
            if (obj is Transform t) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (obj is Component c)
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c is Behaviour b) b.CallDisable();
                c.CallDestroy();
                c.destroyed = true;
                c.gameObject.RemoveComponent(c);
                return;
            }
            if (obj is ScriptableObject) Messages.Send(obj, "OnDestroy");
            obj.destroyed = true;
        }

        private static bool Live(Behaviour b) { return !b.destroyed && b.gameObject != null && !b.gameObject.destroyed && b.enabled && b.gameObject.activeInHierarchy && b.awoken; }

        internal static void Step()
        {
            System.Threading.Tasks.Task[] pending;
            lock (externalWork) { externalWork.RemoveAll(t => t.IsCompleted); pending = externalWork.ToArray(); }
            if (pending.Length > 0) System.Threading.Tasks.Task.WaitAny(pending, ExternalWaitMilliseconds);

            // Every frame lasts exactly FrameStep (1/60 s unless changed), whatever wall-clock
            // time passed, unlike Unity's measured deltaTime, so Time values repeat exactly from
            // run to run.
            float dt = FrameStep;
            Time.frames++;
            Time.lastUnscaledDelta = dt;
            Time.lastDelta = dt * Time.timeScale;
            Time.unscaledNow += dt;
            Time.scaledNow += Time.lastDelta;

            foreach (var op in operations.ToList())
            {
                if (op.isDone) { operations.Remove(op); continue; }
                if (op.pollDone != null && op.pollDone()) { op.Complete(); operations.Remove(op); }
            }
            foreach (var poll in polls.ToList()) if (poll()) polls.Remove(poll);

            behaviours.RemoveAll(b => b.destroyed && registered.Remove(b));
            var snapshot = behaviours.ToList();
            foreach (var b in snapshot)
            {
                if (!Live(b) || b.started) continue;
                b.started = true;
                var result = Messages.Send(b, "Start");
                if (result is System.Collections.IEnumerator e && b is MonoBehaviour mb && Live(b)) mb.StartCoroutine(e);
            }
            foreach (var b in snapshot) if (Live(b) && b.started) Messages.SendIfPresent(b, "Update");
            RunCoroutines(false);
            foreach (var b in snapshot.OfType<MonoBehaviour>())
            {
                if (b.destroyed || b.invocations.Count == 0 || !b.gameObject.activeInHierarchy) continue;
                foreach (var inv in b.invocations.Where(i => i.Due <= Time.time).ToList())
                {
                    if (inv.Repeat > 0) inv.Due += inv.Repeat; else b.invocations.Remove(inv);
                    Messages.Send(b, inv.Method);
                }
            }
            foreach (var b in snapshot) if (Live(b) && b.started) Messages.SendIfPresent(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var pair in destroyQueue.ToList())
            {
                if (pair.Value > Time.time) continue;
                destroyQueue.Remove(pair);
                DestroyNow(pair.Key);
            }
            Input.EndFrame();
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            coroutines.RemoveAll(c => c.done);
            foreach (var c in coroutines.ToList())
            {
                if (!c.IsOwnerAlive) { c.Stop(); continue; }
                if (c.ReadyToResume(endOfFrame)) c.Step();
            }
        }

        /// <summary>A placeholder prefab for Resources.Load: a GameObject asset carrying the type, its fields filled.</summary>
        internal static GameObject CreatePrefabPlaceholder(string path, Type componentTypeOrNull)
        {
            // Raising AssetDepth makes the GameObject constructor mark the object as an asset, so
            // it joins no scene and gets no messages, where Unity would load the saved prefab.
            AssetDepth++;
            try
            {
                var name = path.Substring(path.LastIndexOf('/') + 1);
                var go = new GameObject(name);
                go.isPlaceholder = true;
                if (componentTypeOrNull != null && !typeof(Transform).IsAssignableFrom(componentTypeOrNull) && !componentTypeOrNull.IsAbstract)
                {
                    // Required components are added raw, with no Awake, and only the requested
                    // type gets its fields filled.
                    foreach (var required in SerializedData.RequiredComponents(componentTypeOrNull)) if (go.GetComponent(required) == null) go.AddComponentRaw(required);
                    var c = go.AddComponentRaw(componentTypeOrNull);
                    SerializedData.Fill(c, 1);
                }
                return go;
            }
            finally { AssetDepth--; }
        }
    }
}
