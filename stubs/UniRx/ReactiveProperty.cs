// Stand-in for UniRx's ReactiveProperty<T> (UniRx is not on NuGet): a value whose changes are a stream, the current one sent on subscribe.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        [SerializeField]
        private T value;

        [NonSerialized]
        private System.Reactive.Subjects.Subject<T> publisher;

        [NonSerialized]
        private bool isDisposed;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue) { value = initialValue; }

        /// <summary>Setting a value equal to the current one (EqualityComparer&lt;T&gt;.Default) sends nothing.</summary>
        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                if (isDisposed || publisher == null) return;
                publisher.OnNext(value);
            }
        }

        public bool HasValue { get { return true; } }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            if (isDisposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            observer.OnNext(value);
            if (isDisposed) return Disposable.Empty;
            if (publisher == null) publisher = new System.Reactive.Subjects.Subject<T>();
            return publisher.Subscribe(observer);
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            var p = publisher;
            publisher = null;
            if (p == null) return;
            p.OnCompleted();
            p.Dispose();
        }

        public override string ToString() { return value == null ? "null" : value.ToString(); }
    }
}
