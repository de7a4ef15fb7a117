// Part of the UniRx stand-in (UniRx is not on NuGet): System.Reactive's connectable stream as UniRx's IConnectableObservable<T>.
using System;

namespace UniRx
{
    internal sealed class ConnectableObservable<T> : IConnectableObservable<T>
    {
        private readonly System.Reactive.Subjects.IConnectableObservable<T> inner;

        internal ConnectableObservable(System.Reactive.Subjects.IConnectableObservable<T> inner) { this.inner = inner; }

        public IDisposable Connect() { return inner.Connect(); }
        public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
    }
}
