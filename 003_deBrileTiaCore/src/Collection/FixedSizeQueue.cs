using System;
using System.Collections.Generic;
using System.Linq;

namespace de.BrileTia.Core.Collection
{
    /// <summary>
    /// A first-in first-out queue whose capacity is the number of items it starts with; it never
    /// grows, and an enqueue into a full queue throws.
    /// </summary>
    public class FixedSizeQueue<T>
    {
        private readonly T[] items;
        private int head;

        public FixedSizeQueue(IEnumerable<T> initialItems)
        {
            items = initialItems.ToArray();
            Count = items.Length;
        }

        public int Count { get; private set; }

        public void Clear()
        {
            Array.Clear(items, 0, items.Length);
            head = 0;
            Count = 0;
        }

        public void Enqueue(T item)
        {
            if (Count == items.Length)
            {
                throw new InvalidOperationException("The queue is full!");
            }
            items[(head + Count) % items.Length] = item;
            Count++;
        }

        public bool TryDequeue(out T item)
        {
            if (Count == 0)
            {
                item = default(T);
                return false;
            }
            item = items[head];
            items[head] = default(T);
            head = (head + 1) % items.Length;
            Count--;
            return true;
        }
    }
}
