using System.IO;
using Sytazo.IO;

namespace Sytazo.IxvaVex.Utils;

public static class Folder
{
    /// <summary>
    /// Copies the folder's files and subfolders into the target, creating it; files already there
    /// are handled as the strategy says. A missing source copies nothing.
    /// </summary>
    public static void Copy(DirectoryInfo source, DirectoryInfo target, DirectoryOverwriteStrategy overwriteStrategy)
    {
        if (!source.Exists)
        {
            return;
        }

        target.Create();
        foreach (var file in source.GetFiles())
        {
            var targetFile = new FileInfo(Path.Combine(target.FullName, file.Name));
            if (targetFile.Exists && (overwriteStrategy == DirectoryOverwriteStrategy.Skip
                                      || overwriteStrategy == DirectoryOverwriteStrategy.OverwriteIfNewer && file.LastWriteTimeUtc <= targetFile.LastWriteTimeUtc))
            {
                continue;
            }

            file.CopyTo(targetFile.FullName, true);
        }

        foreach (var directory in source.GetDirectories())
        {
            Copy(directory, new DirectoryInfo(Path.Combine(target.FullName, directory.Name)), overwriteStrategy);
        }
    }
}
