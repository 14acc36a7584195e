// Stand-in for UniRx: ReactiveProperty<T>, a value that tells its subscribers of each change (the current value first).
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        // The code sets this field by reflection (by its name) to change the value without notifying.
        [UnityEngine.SerializeField]
        T value = default;

        [NonSerialized] Subject<T> publisher;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            publisher?.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            publisher ??= new Subject<T>();
            var subscription = publisher.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }
}
