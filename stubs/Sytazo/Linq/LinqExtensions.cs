// Stand-in for the maker's Linq helpers (namespace Linq): AllAny is true when the sequence has
// items and every item matches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Linq
{
    public static class LinqExtensions
    {
        public static bool AllAny<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var list = source as IList<T> ?? source.ToList();
            return list.Count > 0 && list.All(predicate);
        }
    }
}
