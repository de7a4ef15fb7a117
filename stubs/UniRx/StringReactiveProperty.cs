// Stand-in for UniRx's StringReactiveProperty (UniRx is not on NuGet): the ReactiveProperty<string> that Unity's inspector could show.
using System;

namespace UniRx
{
    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }
}
