// Stand-in for UniRx: CompositeDisposable, a group of disposables disposed together (on System.Reactive's).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();

        public int Count => inner.Count;
        public bool IsReadOnly => false;

        // After Dispose, an added item is disposed at once.
        public void Add(IDisposable item) => inner.Add(item);

        // Removes and disposes the item.
        public bool Remove(IDisposable item) => inner.Remove(item);

        // Disposes every item; the group stays usable.
        public void Clear() => inner.Clear();

        public void Dispose() => inner.Dispose();

        public bool Contains(IDisposable item) => inner.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => inner.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
