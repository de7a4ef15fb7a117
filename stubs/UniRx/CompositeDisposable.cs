// Stand-in for UniRx's CompositeDisposable (UniRx is not on NuGet): disposables disposed together, forwarded to System.Reactive's.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();

        public CompositeDisposable() { }
        /// <summary>
        /// A null array fails here with a NullReferenceException from the foreach, where UniRx
        /// throws an ArgumentNullException.
        /// </summary>
        public CompositeDisposable(params IDisposable[] disposables) { foreach (var d in disposables) inner.Add(d); }

        public int Count { get { return inner.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsDisposed { get { return inner.IsDisposed; } }

        public void Add(IDisposable item) { inner.Add(item); }
        public bool Remove(IDisposable item) { return inner.Remove(item); }
        public void Clear() { inner.Clear(); }
        public bool Contains(IDisposable item) { return inner.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { inner.CopyTo(array, arrayIndex); }
        public void Dispose() { inner.Dispose(); }
        public IEnumerator<IDisposable> GetEnumerator() { return inner.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
