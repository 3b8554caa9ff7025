namespace Sytazo.IxvaVex.Utils;

public static class StringExtensions
{
    /// <summary>
    /// Never throws for out-of-range values: a negative start becomes 0 and a length past the end
    /// is cut short.
    /// </summary>
    public static string SubstringSafe(this string str, int startIndex, int length)
    {
        if (string.IsNullOrEmpty(str) || length <= 0)
        {
            return string.Empty;
        }

        if (startIndex < 0)
        {
            startIndex = 0;
        }

        if (startIndex >= str.Length)
        {
            return string.Empty;
        }

        return startIndex + length > str.Length ? str.Substring(startIndex) : str.Substring(startIndex, length);
    }
}
