using System.Collections.Generic;
using System.Linq;

namespace Sytazo.IxvaVex.Utils;

public static class DictionaryExtensions
{
    /// <summary>
    /// One "key: value" a line; empty for null.
    /// </summary>
    public static string ToMessageString(this IDictionary<string, string?>? dictionary)
        => dictionary == null ? string.Empty : string.Join("\r\n", dictionary.Select(pair => $"{pair.Key}: {pair.Value}"));
}
