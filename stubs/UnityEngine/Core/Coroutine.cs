// Stand-in for UnityEngine.Coroutine (the Unity engine is not available here): runs an iterator on
// the engine's frames, with nested iterators and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private Func<bool> resumeWhen;
        private int earliestFrame;
        internal bool waitsForEndOfFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
            EngineLoop.AddCoroutine(this);
        }

        internal string MethodName { get { var n = routine.GetType().Name; var s = n.IndexOf('<'); var e = n.IndexOf('>'); return s >= 0 && e > s ? n.Substring(s + 1, e - s - 1) : n; } }
        internal bool Runs(IEnumerator e) { return routine == e || stack.Contains(e); }
        internal bool IsOwnerAlive { get { return owner != null && owner.gameObject != null && owner.gameObject.activeInHierarchy; } }

        internal bool ReadyToResume(bool endOfFrame)
        {
            if (done) return false;
            if (waitsForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount < earliestFrame) return false;
            return resumeWhen == null || resumeWhen();
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
            if (owner != null) owner.coroutines.Remove(this);
        }

        internal void Step()
        {
            waitsForEndOfFrame = false;
            resumeWhen = null;
            while (stack.Count > 0 && !done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var y = top.Current;
                earliestFrame = Time.frameCount + 1;
                switch (y)
                {
                    case null:
                        return;
                    case WaitForSeconds w:
                        var due = Time.time + w.seconds;
                        resumeWhen = () => Time.time >= due;
                        return;
                    case WaitForEndOfFrame _:
                        waitsForEndOfFrame = true;
                        return;
                    case Coroutine c:
                        if (c.done) continue;
                        resumeWhen = () => c.done;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        resumeWhen = () => op.isDone;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) continue;
                        resumeWhen = () => !custom.keepWaiting;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    // Any other value, such as Unity's WaitForFixedUpdate, resumes on the next
                    // frame here, whereas Unity resumes that one after the next physics step.
                    default:
                        return;
                }
            }
            Stop();
        }
    }
}
