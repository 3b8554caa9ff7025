/*
 * Formats a dictionary as one " key : value " line per entry, in the dictionary's enumeration
 * order. Null values print as empty text, and a null or empty dictionary gives an empty string.
 */
using System.Collections.Generic;
using System.Text;

namespace Sytazo.DotNet.DataCollection.Utils
{
    public static class MessageBuilder
    {
        public static string ToDescriptionString(this IDictionary<string, string?>? dictionary)
        {
            if (dictionary == null || dictionary.Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            foreach (var (key, value) in dictionary)
            {
                sb.AppendLine($" {key} : {value} ");
            }

            return sb.ToString();
        }
    }
}
