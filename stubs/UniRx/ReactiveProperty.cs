// Stand-in for UniRx: ReactiveProperty<T>, a value that tells its subscribers of each change (the current value first).
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        // The code sets this field by reflection (by its name) to change the value without notifying.
        [UnityEngine.SerializeField]
        T value = default;

        [NonSerialized] Subject<T> publisher;
        [NonSerialized] bool isDisposed;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer.Equals(this.value, value)) return;
                SetValue(value);
                Publish();
            }
        }

        public bool HasValue => true;

        protected virtual void SetValue(T value) => this.value = value;

        public void SetValueAndForceNotify(T value)
        {
            SetValue(value);
            Publish();
        }

        void Publish()
        {
            if (isDisposed) return;
            publisher?.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isDisposed)
            {
                observer.OnCompleted();
                return System.Reactive.Disposables.Disposable.Empty;
            }
            publisher ??= new Subject<T>();
            var subscription = publisher.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            var p = publisher;
            publisher = null;
            p?.OnCompleted();
            p?.Dispose();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }
}
