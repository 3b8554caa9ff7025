/*
 * Joins tags with commas, e.g. ["a","b"] gives "a,b"; a null or empty list gives an empty string.
 */
using System.Collections.Generic;

namespace Sytazo.DotNet.DataCollection.Generators
{
    public static class TagGenerator
    {
        public static string FromTags(IList<string>? tags)
        {
            if (tags != null && tags.Count > 0)
            {
                return string.Join(",", tags);
            }

            return System.String.Empty;
        }
    }
}
