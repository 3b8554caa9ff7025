namespace Sytazo.IxvaVex.PptAssistant.Helper;

internal static class PathHelper
{
    private const string TempFolderName = "PptAssistant";

    private static string TempRoot => Path.Combine(SIA.Path.GetTempFolder(), TempFolderName);

    /// <summary>
    /// The folder holding the exported slides of one document, created if missing.
    /// </summary>
    public static string GetTempPath(string docId)
    {
        var path = Path.Combine(TempRoot, docId ?? string.Empty);
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// Deletes the exported slides of earlier runs; a folder still in use is left.
    /// </summary>
    public static void TryCleanTempFolders()
    {
        try
        {
            if (!Directory.Exists(TempRoot))
            {
                return;
            }

            foreach (var folder in Directory.GetDirectories(TempRoot))
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
        catch (Exception ex)
        {
            Sytazo.IO.Log.Warn("[PptAssistant] 清理临时文件夹失败", ex);
        }
    }
}
