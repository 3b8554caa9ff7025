/*
 * Lazily yields the strings that are neither null nor empty; strings holding only whitespace pass
 * through.
 */
using System.Collections.Generic;

namespace System.Linq
{
    internal static class CollectionExtensions
    {
        public static IEnumerable<string> WhereNotNullOrEmpty(this IEnumerable<string> source)
        {
            foreach (string item in source)
            {
                if (!string.IsNullOrEmpty(item)) yield return item;
            }
        }
    }
}
