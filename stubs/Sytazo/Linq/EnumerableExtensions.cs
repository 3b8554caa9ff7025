// Stand-in for Sytazo.Linq.EnumerableExtensions (the maker's collection helpers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Linq
{
    /// <summary>
    /// Small sequence helpers.
    /// </summary>
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToList())
            {
                action(item);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in source.ToList())
            {
                action(item, index++);
            }
        }

        /// <summary>
        /// The items from last to first, without copying a list.
        /// </summary>
        public static IEnumerable<T> ReverseAsEnumerable<T>(this IEnumerable<T> source)
        {
            if (source is IList<T> list)
            {
                for (var i = list.Count - 1; i >= 0; i--)
                {
                    yield return list[i];
                }

                yield break;
            }

            foreach (var item in source.Reverse())
            {
                yield return item;
            }
        }

        /// <summary>
        /// Index of the last item matching <paramref name="predicate"/>, or -1.
        /// </summary>
        public static int LastIndexOf<T>(this IList<T> source, Func<T, bool> predicate)
        {
            for (var i = source.Count - 1; i >= 0; i--)
            {
                if (predicate(source[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Index of the first item matching <paramref name="predicate"/>, or -1.
        /// </summary>
        public static int FirstIndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var i = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return i;
                }

                i++;
            }

            return -1;
        }
    }
}
