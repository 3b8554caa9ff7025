// Stand-in for Sytazo.Cache.CachePool (the maker's utility library).
using System;
using System.Collections.Concurrent;

namespace Sytazo.Cache
{
    /// <summary>
    /// Values made once per key by the factory.
    /// </summary>
    public class CachePool<TKey, TValue> where TKey : notnull
    {
        private readonly ConcurrentDictionary<TKey, TValue> _values = new();
        private readonly Func<TKey, TValue> _factory;

        public CachePool(Func<TKey, TValue> factory, bool isThreadSafe)
        {
            _factory = factory;
        }

        public TValue this[TKey key] => _values.GetOrAdd(key, _factory);
    }
}
