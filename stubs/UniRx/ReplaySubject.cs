// Stand-in for UniRx's ReplaySubject<T> (UniRx is not on NuGet): forwards to System.Reactive's, replaying all to a late subscriber.
using System;

namespace UniRx
{
    public sealed class ReplaySubject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.ReplaySubject<T> inner = new System.Reactive.Subjects.ReplaySubject<T>();

        public void OnNext(T value) { inner.OnNext(value); }
        public void OnError(Exception error) { inner.OnError(error); }
        public void OnCompleted() { inner.OnCompleted(); }
        public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
        public void Dispose() { inner.Dispose(); }
    }
}
