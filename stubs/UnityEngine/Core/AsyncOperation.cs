// Stand-in for UnityEngine.AsyncOperation (the Unity engine is not available here): done on a
// later frame, when the engine's loop finds its work finished.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        internal Func<bool> pollDone;

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }

        internal AsyncOperation() { EngineLoop.AddOperation(this); }
        internal AsyncOperation(Func<bool> pollDone) { this.pollDone = pollDone; EngineLoop.AddOperation(this); }

        internal void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            var handlers = completedHandlers;
            completedHandlers = null;
            // As in Unity, a handler's exception is logged and the frame goes on.
            try { handlers?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
