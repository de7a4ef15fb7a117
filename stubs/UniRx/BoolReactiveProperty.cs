// Stand-in for UniRx's BoolReactiveProperty (UniRx is not on NuGet): the ReactiveProperty<bool> that Unity's inspector could show.
using System;

namespace UniRx
{
    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }
}
