/*
 * Provides a Substring that clamps instead of throwing. For example, "abcdef".SubstringSafe(4, 10)
 * gives "ef"; a negative start becomes 0, and a start past the end or a non-positive length gives
 * an empty string.
 */
namespace Sytazo.DotNet.DataCollection.Utils
{
    public static class StringExtension
    {
        public static string SubstringSafe(this string str, int startIndex, int length)
        {
            // A null receiver is allowed because this is an extension method; whitespace-only
            // strings also return empty.
            if (string.IsNullOrWhiteSpace(str))
            {
                return string.Empty;
            }

            if (startIndex < 0)
            {
                startIndex = 0;
            }

            if (length <= 0)
            {
                return string.Empty;
            }

            int strLen = str.Length;
            if (startIndex >= strLen)
            {
                return string.Empty;
            }

            if (startIndex + length > strLen)
            {
                return str.Substring(startIndex);
            }

            return str.Substring(startIndex, length);
        }
    }
}
