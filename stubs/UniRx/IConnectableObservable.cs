// Stand-in for UniRx's IConnectableObservable<T> (UniRx is not on NuGet): a shared stream that starts when Connect is called.
using System;

namespace UniRx
{
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }
}
