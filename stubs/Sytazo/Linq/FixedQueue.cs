// Stand-in for Sytazo.Linq.FixedQueue (the maker's collection helpers).
using System.Collections.Generic;

namespace Sytazo.Linq
{
    /// <summary>
    /// A queue that drops its oldest items beyond a fixed capacity.
    /// </summary>
    public class FixedQueue<T> : Queue<T>
    {
        public FixedQueue(int capacity) => Capacity = capacity;

        public int Capacity { get; }

        public int MaxCount => Capacity;

        public new void Enqueue(T item)
        {
            base.Enqueue(item);
            while (Count > Capacity)
            {
                Dequeue();
            }
        }
    }
}
