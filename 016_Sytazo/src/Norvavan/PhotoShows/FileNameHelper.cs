/*
 * Turns text and URLs into usable file names. One method swaps out characters the platform forbids
 * in file names. The other extracts the last path segment of a URL and passes it through the
 * first.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Sytazo.Norvavan.PhotoShows
{
    static class FileNameHelper
    {
        private static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars();

        /// <summary>
        /// Each character is compared against the cached invalid set and replaced on the first
        /// match. For example, "a/b" becomes "a b" with the default space.
        /// </summary>
        public static string ReplaceInvalidFileSystemChars(string text, char replacement = ' ')
        {
            var chars = text.ToCharArray();
            var invalidFileNameChars = InvalidFileNameChars;
            for (int i = 0; i < chars.Length; i++)
            {
                for (int j = 0; j < invalidFileNameChars.Length; j++)
                {
                    if (chars[i] == invalidFileNameChars[j])
                    {
                        chars[i] = replacement;
                        break;
                    }
                }
            }
            return new string(chars);
        }

        [return: NotNullIfNotNull("fallbackName")]
        public static string? GuessFileNameFromUrl(string url, int? limitedFileNameLength = null, string? fallbackName = null)
        {
            // Uses the first '?' and the last '/' before it. "/img/a%20b.png?x=1" yields "a b.png"
            // after unescaping, and "a.png?x", which has no slash, yields "a.png".
            var lastIndexOfQuestionMark = url.IndexOf('?');
            var lastIndexOfSlash = (lastIndexOfQuestionMark < 0 ? url.LastIndexOf('/') : url.LastIndexOf('/', lastIndexOfQuestionMark)) + 1;
            if (lastIndexOfSlash < 0)
            {
                return fallbackName;
            }

            var fileNameWithQuery = System.Uri.UnescapeDataString(lastIndexOfQuestionMark < 0 ? url.Substring(lastIndexOfSlash) : url.Substring(lastIndexOfSlash, lastIndexOfQuestionMark - lastIndexOfSlash));
            // When a limit is given and the name is longer, the fallback replaces it; for example,
            // the 7-character "a b.png" with limit 5 gives fallbackName.
            var fileName = limitedFileNameLength is { } maxFileNameLength ? (fileNameWithQuery.Length <= maxFileNameLength ? fileNameWithQuery : fallbackName) : fileNameWithQuery;
            return fileName is not null ? ReplaceInvalidFileSystemChars(fileName) : fileName;
        }
    }
}
