/*
 * Finds files across a directory tree using several file patterns joined by '|'. Each pattern gets
 * its own recursive search, for example "*.dll|*.exe" runs two searches, and the results are
 * merged.
 */
namespace Sytazo.IxvaVex.UpdateFix.Utils;

public static class DirectoryInfoHelper
{
    public const char MultiSearchPatternSeparator = '|';

    public static IEnumerable<FileInfo> GetFilesWithMultiSearchPattern(
        this DirectoryInfo directory, string multiSearchPattern)
    {
        var result = new List<FileInfo>();
        foreach (var searchPattern in multiSearchPattern.Split(MultiSearchPatternSeparator))
        {
            var files = directory.GetFiles(searchPattern, SearchOption.AllDirectories);
            result.AddRange(files);
        }

        return result.Distinct();
    }
}
