// Stand-in for UnityEngine.MonoBehaviour (the Unity engine is not available here): coroutines and
// Invoke on the engine's virtual time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its coroutines and Invoke timers in lists that the engine loop advances each frame on
    /// virtual time.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<EngineLoop.Invocation> invocations = new List<EngineLoop.Invocation>();

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        /// <summary>
        /// A missing method, or one that returns no enumerator, gives null silently, where Unity
        /// logs that the coroutine couldn't be started.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var result = Messages.Send(this, methodName, value == null ? new object[0] : new[] { value }) as IEnumerator;
            return result == null ? null : StartCoroutine(result);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.ToList()) if (co.Runs(routine)) co.Stop();
        }
        public void StopCoroutine(string methodName) { foreach (var co in coroutines.ToList()) if (co.MethodName == methodName) co.Stop(); }
        public void StopAllCoroutines() { foreach (var co in coroutines.ToList()) co.Stop(); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new EngineLoop.Invocation { Method = methodName, Due = Time.time + time, Repeat = repeatRate });
            EngineLoop.Register(this);
        }
        public void CancelInvoke() { invocations.Clear(); }
        public void CancelInvoke(string methodName) { invocations.RemoveAll(i => i.Method == methodName); }
        public bool IsInvoking() { return invocations.Count > 0; }
        public bool IsInvoking(string methodName) { return invocations.Any(i => i.Method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
