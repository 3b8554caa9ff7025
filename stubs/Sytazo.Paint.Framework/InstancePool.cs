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

        public T GetOrCreate(Func<T> creator)
        {
            var item = _items.FirstOrDefault(_isFree);
            if (item == null)
            {
                item = creator();
                _items.Add(item);
            }

            return item;
        }
    }
}
