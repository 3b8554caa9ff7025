// Stand-in for Sytazo.Linq.FixedQueue (the maker's collection helpers).
using System.Collections.Generic;

namespace Sytazo.Linq
{
    /// <summary>
    /// A queue with a fixed capacity.
    /// </summary>
    public class FixedQueue<T> : Queue<T>
    {
        public FixedQueue(int capacity) => MaxCount = capacity;

        public int MaxCount { get; }
    }
}
