// Stand-in for EnhancedScroller's SmallList<T>: a growable list with an indexer.
using System.Collections.Generic;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        private readonly List<T> data = new List<T>();

        public int Count => data.Count;

        public T this[int i]
        {
            get => data[i];
            set => data[i] = value;
        }

        public void Add(T item) => data.Add(item);
    }
}
