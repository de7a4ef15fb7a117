// Stand-in for UniRx's ObservableYieldInstruction<T> (UniRx is not on NuGet): what a coroutine yields to wait for a stream's end.
using System;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Subscribed when made; the engine's coroutine waits while keepWaiting. On an error with
    /// throwOnError the error is logged and the coroutine waits for ever, as Unity stops a
    /// coroutine that throws.
    /// </summary>
    public class ObservableYieldInstruction<T> : CustomYieldInstruction, IDisposable
    {
        private readonly bool throwOnError;
        private readonly IDisposable subscription;
        private bool done;
        private bool canceled;
        private bool hasResult;
        private T result;
        private Exception error;

        internal ObservableYieldInstruction(IObservable<T> source, bool throwOnError)
        {
            this.throwOnError = throwOnError;
            try
            {
                subscription = System.ObservableExtensions.Subscribe(source, OnNext, OnError, OnCompleted);
            }
            catch (Exception e)
            {
                OnError(e);
                subscription = Disposable.Empty;
            }
        }

        public override bool keepWaiting { get { return !done || (error != null && throwOnError); } }

        public bool HasError { get { return error != null; } }
        public bool HasResult { get { return hasResult; } }
        public bool IsCanceled { get { return canceled; } }
        public bool IsDone { get { return done; } }
        public T Result { get { return result; } }
        public Exception Error { get { return error; } }

        private void OnNext(T value)
        {
            if (done) return;
            hasResult = true;
            result = value;
        }

        private void OnError(Exception e)
        {
            if (done) return;
            error = e;
            done = true;
            if (throwOnError) Debug.LogException(e);
        }

        private void OnCompleted() { done = true; }

        public void Dispose()
        {
            if (done) return;
            canceled = true;
            done = true;
            subscription?.Dispose();
        }
    }
}
