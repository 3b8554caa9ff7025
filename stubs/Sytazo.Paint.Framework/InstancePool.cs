// Stand-in for Sytazo.Paint.Framework.InstancePool (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Reuses instances that the predicate says are free.
    /// </summary>
    public class InstancePool<T> where T : class
    {
        private readonly List<T> _items = new();
        private readonly Func<T, bool> _isFree;

        public InstancePool(Func<T, bool> isFree) => _isFree = isFree;

        /// <summary>
        /// A free instance of the pool, or a new one.
        /// </summary>
        public TItem Get<TItem>() where TItem : T, new()
        {
            if (_items.OfType<TItem>().FirstOrDefault(x => _isFree(x)) is { } free)
            {
                return free;
            }

            var item = new TItem();
            _items.Add(item);
            return item;
        }
    }
}
