// Stand-in for UniRx's Disposable (UniRx is not on NuGet): forwards to System.Reactive's Disposable.
using System;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;

        public static IDisposable Create(Action disposeAction)
        {
            return System.Reactive.Disposables.Disposable.Create(disposeAction);
        }
    }
}
