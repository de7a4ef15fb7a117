// Stand-in for UniRx's MainThreadDispatcher (UniRx is not on NuGet): the engine object whose frames drive UniRx's timers and frame streams.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;
        private static int instanceFrame;

        private readonly FrameCallbackList update = new FrameCallbackList();
        private readonly FrameCallbackList lateUpdate = new FrameCallbackList();
        private readonly FrameCallbackList fixedUpdate = new FrameCallbackList();
        private bool engineSendsFixedUpdate;
        private float fixedAccumulator;

        /// <summary>The dispatcher, made on first use on its own DontDestroyOnLoad GameObject (and made again after the engine is reset).</summary>
        internal static MainThreadDispatcher Instance
        {
            get
            {
                // A dispatcher made on a later frame than now belongs to an engine run that has been reset.
                if (instance == null || Time.frameCount < instanceFrame)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                    instanceFrame = Time.frameCount;
                }
                return instance;
            }
        }

        /// <summary>Runs the action every Update from the next frame on, until the result is disposed.</summary>
        internal IDisposable OnUpdate(Action action) { return update.Add(action); }

        internal IDisposable OnLateUpdate(Action action) { return lateUpdate.Add(action); }

        /// <summary>Runs the action on each fixed step: the engine's FixedUpdate if it sends one, else fixed steps counted from Update.</summary>
        internal IDisposable OnFixedUpdate(Action action) { return fixedUpdate.Add(action); }

        internal IDisposable OnFrame(FrameCountType frameCountType, Action action)
        {
            switch (frameCountType)
            {
                case FrameCountType.FixedUpdate: return OnFixedUpdate(action);
                // The end of the frame is taken as LateUpdate, the last moment of a frame that runs scripts.
                case FrameCountType.EndOfFrame: return OnLateUpdate(action);
                default: return OnUpdate(action);
            }
        }

        /// <summary>Runs the action once, on the next frame's Update, unless the result is disposed first.</summary>
        internal IDisposable OnNextUpdate(Action action)
        {
            IDisposable registration = null;
            registration = update.Add(() =>
            {
                registration.Dispose();
                action();
            });
            return registration;
        }

        internal Coroutine Run(IEnumerator routine) { return StartCoroutine(routine); }

        internal void Stop(Coroutine coroutine)
        {
            if (coroutine != null && this != null) StopCoroutine(coroutine);
        }

        private void FixedUpdate()
        {
            engineSendsFixedUpdate = true;
            fixedUpdate.Run();
        }

        private void Update()
        {
            if (!engineSendsFixedUpdate) EmulateFixedSteps();
            update.Run();
        }

        private void LateUpdate()
        {
            lateUpdate.Run();
        }

        private void EmulateFixedSteps()
        {
            // Unity runs FixedUpdate before Update, as many times as fixed steps fit in the frame's time.
            if (fixedUpdate.Count == 0) { fixedAccumulator = 0f; return; }
            float step = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : 0.02f;
            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (fixedAccumulator >= step && steps < 8)
            {
                fixedAccumulator -= step;
                steps++;
                fixedUpdate.Run();
            }
        }

        private void OnDestroy()
        {
            update.Clear();
            lateUpdate.Clear();
            fixedUpdate.Clear();
            if (ReferenceEquals(instance, this)) instance = null;
        }
    }
}
