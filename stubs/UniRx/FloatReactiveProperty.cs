// Stand-in for UniRx's FloatReactiveProperty (UniRx is not on NuGet): the ReactiveProperty<float> that Unity's inspector could show.
using System;

namespace UniRx
{
    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }
}
