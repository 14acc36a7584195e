// Stand-in for UniRx: the serializable, non-generic ReactiveProperty kinds the code declares.
using System;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class ColorReactiveProperty : ReactiveProperty<Color>
    {
        public ColorReactiveProperty() { }
        public ColorReactiveProperty(Color initialValue) : base(initialValue) { }
    }
}
