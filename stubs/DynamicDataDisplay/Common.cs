// Stand-in for DynamicDataDisplay's RingArray (Microsoft Research's chart library, not served by any
// package registry): a ring that keeps the newest Capacity items, oldest first.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    public class RingArray<T> : IEnumerable<T>
    {
        private readonly T[] items;
        private int start;

        public RingArray(int capacity)
        {
            items = new T[capacity];
        }

        public int Count { get; private set; }

        public void Add(T item)
        {
            items[(start + Count) % items.Length] = item;
            if (Count < items.Length)
                Count++;
            else
                start = (start + 1) % items.Length;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return items[(start + i) % items.Length];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
