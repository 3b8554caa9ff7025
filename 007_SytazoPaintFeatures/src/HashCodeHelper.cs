/*
 * XORs the hash codes of all non-null items, starting from zero, so item order is irrelevant and
 * an empty sequence gives zero.
 */
using System.Collections;
using System.Linq;

namespace Sytazo.Paint.Features
{
    public static class HashCodeHelper
    {
        public static int CombineHashCode(IEnumerable objects)
        {
            return objects.OfType<object>().Aggregate(0, (previousValue, e) => previousValue ^ e.GetHashCode());
        }
    }
}
