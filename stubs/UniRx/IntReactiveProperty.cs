// Stand-in for UniRx's IntReactiveProperty (UniRx is not on NuGet): the ReactiveProperty<int> that Unity's inspector could show.
using System;

namespace UniRx
{
    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }
}
