namespace Sytazo.IxvaVex.UpdateFix.Utils;

internal static class DeleteFolderHelper
{
    /// <summary>
    /// Deletes the folder with everything in it; read-only files are made writable first.
    /// </summary>
    public static void DeleteFolder(string folderPath)
    {
        foreach (var file in Directory.EnumerateFiles(folderPath, "*", SearchOption.AllDirectories))
        {
            File.SetAttributes(file, FileAttributes.Normal);
        }

        Directory.Delete(folderPath, true);
    }
}
