// Stand-in for UniRx: ReactiveCollection<T>, a list that tells its subscribers of each add, replace, reset and count change
// (nothing here moves items, so the move stream stays silent).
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
    }

    public struct CollectionMoveEvent<T>
    {
        public int OldIndex { get; }
        public int NewIndex { get; }
        public T Value { get; }
    }

    public struct CollectionReplaceEvent<T>
    {
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }
        public CollectionReplaceEvent(int index, T oldValue, T newValue) { Index = index; OldValue = oldValue; NewValue = newValue; }
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] Subject<CollectionAddEvent<T>> collectionAdd;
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
            // Unlike UniRx, whose RemoveItem also sends a remove event with the index and the
            // removed item, this stub only reports the new count, and it has no ObserveRemove.
            base.RemoveItem(index);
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

        public IObservable<int> ObserveCountChanged() => Observe(ref countChanged);
        public IObservable<Unit> ObserveReset() => Observe(ref collectionReset);
        public IObservable<CollectionAddEvent<T>> ObserveAdd() => Observe(ref collectionAdd);
        public IObservable<CollectionMoveEvent<T>> ObserveMove() => Observe(ref collectionMove);
        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() => Observe(ref collectionReplace);

        IObservable<TEvent> Observe<TEvent>(ref Subject<TEvent> subject) => subject ??= new Subject<TEvent>();
    }
}
