// Stand-in for UniRx: ReactiveCollection<T>, a list that tells its subscribers of each add, remove, replace, move and reset.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Subjects;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public struct CollectionMoveEvent<T>
    {
        public int OldIndex { get; }
        public int NewIndex { get; }
        public T Value { get; }
        public CollectionMoveEvent(int oldIndex, int newIndex, T value) { OldIndex = oldIndex; NewIndex = newIndex; Value = value; }
        public override string ToString() => $"OldIndex:{OldIndex} NewIndex:{NewIndex} Value:{Value}";
    }

    public struct CollectionReplaceEvent<T>
    {
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }
        public CollectionReplaceEvent(int index, T oldValue, T newValue) { Index = index; OldValue = oldValue; NewValue = newValue; }
        public override string ToString() => $"Index:{Index} OldValue:{OldValue} NewValue:{NewValue}";
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        [NonSerialized] bool isDisposed;
        [NonSerialized] Subject<CollectionAddEvent<T>> collectionAdd;
        [NonSerialized] Subject<CollectionRemoveEvent<T>> collectionRemove;
        [NonSerialized] Subject<CollectionReplaceEvent<T>> collectionReplace;
        [NonSerialized] Subject<CollectionMoveEvent<T>> collectionMove;
        [NonSerialized] Subject<Unit> collectionReset;
        [NonSerialized] Subject<int> countChanged;

        public ReactiveCollection() { }

        // Copies the items: the collection never shares the caller's list.
        public ReactiveCollection(IEnumerable<T> collection) : base(new List<T>(collection)) { }

        public ReactiveCollection(List<T> list) : base(list != null ? new List<T>(list) : new List<T>()) { }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            collectionAdd?.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            T oldItem = this[index];
            base.RemoveItem(index);
            collectionRemove?.OnNext(new CollectionRemoveEvent<T>(index, oldItem));
            countChanged?.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            base.SetItem(index, item);
            collectionReplace?.OnNext(new CollectionReplaceEvent<T>(index, oldItem, item));
        }

        protected override void ClearItems()
        {
            int beforeCount = Count;
            base.ClearItems();
            collectionReset?.OnNext(Unit.Default);
            if (beforeCount > 0) countChanged?.OnNext(Count);
        }

        public void Move(int oldIndex, int newIndex) => MoveItem(oldIndex, newIndex);

        protected virtual void MoveItem(int oldIndex, int newIndex)
        {
            T item = this[oldIndex];
            base.RemoveItem(oldIndex);
            base.InsertItem(newIndex, item);
            collectionMove?.OnNext(new CollectionMoveEvent<T>(oldIndex, newIndex, item));
        }

        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            if (isDisposed) return System.Reactive.Linq.Observable.Empty<int>();
            var subject = countChanged ??= new Subject<int>();
            return notifyCurrentCount ? System.Reactive.Linq.Observable.StartWith(subject, Count) : subject;
        }

        public IObservable<Unit> ObserveReset() => Observe(ref collectionReset);
        public IObservable<CollectionAddEvent<T>> ObserveAdd() => Observe(ref collectionAdd);
        public IObservable<CollectionMoveEvent<T>> ObserveMove() => Observe(ref collectionMove);
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => Observe(ref collectionRemove);
        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() => Observe(ref collectionReplace);

        IObservable<TEvent> Observe<TEvent>(ref Subject<TEvent> subject)
        {
            if (isDisposed) return System.Reactive.Linq.Observable.Empty<TEvent>();
            return subject ??= new Subject<TEvent>();
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            Complete(ref collectionAdd);
            Complete(ref collectionRemove);
            Complete(ref collectionReplace);
            Complete(ref collectionMove);
            Complete(ref collectionReset);
            Complete(ref countChanged);
        }

        static void Complete<TEvent>(ref Subject<TEvent> subject)
        {
            var s = subject;
            subject = null;
            s?.OnCompleted();
            s?.Dispose();
        }
    }
}
