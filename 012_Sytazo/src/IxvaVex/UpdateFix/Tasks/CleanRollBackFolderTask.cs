/*
 * Removes leftover folders beside the current version folder. It looks at each direct subfolder of
 * the install directory, which is the parent of the current version folder, and deletes it if it
 * is empty or its name contains RollBackTask's suffix. This matches the renamed folders
 * RollBackTask leaves behind. A failed delete is logged and the loop moves on, and any other
 * failure is logged rather than thrown. Uninstall does nothing.
 */
using System.Linq;
using Sytazo.IxvaVex.UpdateFix.Utils;

namespace Sytazo.IxvaVex.UpdateFix.Tasks;

internal class CleanRollBackFolderTask : IUpdateFixTask
{
    public void Run(Context context)
    {
        //遍历 安装目录，删除带有RollBack的以及空目录
        try
        {
            var siaInstallDir = context.AppCurrentVersionDirectory.Parent;
            LogHelper.Log("Get SIA install dir: " + siaInstallDir.FullName);
            var dir = new DirectoryInfo(siaInstallDir.FullName);
            foreach (var subDir in dir.GetDirectories())
            {
                // The current version folder itself is only deleted if it is empty or its name
                // carries the suffix, since it is not excluded by name.
                if (IsDirectoryEmpty(subDir.FullName) || subDir.Name.Contains(RollBackTask.RollBackSuffix))
                {
                    LogHelper.Log("To Delete " + subDir.FullName);
                    try
                    {
                        DeleteFolderHelper.DeleteFolder(subDir.FullName);
                    }
                    catch (Exception e)
                    {
                        LogHelper.Log($"Delete {subDir.FullName} Failed {e}");
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogHelper.Log($"CleanRollBackFolderTask Failed. {e}");
        }
    }

    public void Uninstall(Context context) { }
    private bool IsDirectoryEmpty(string dirPath)
    {
        // Any stops at the first file or subfolder found, so a large folder is not listed in full.
        return !Directory.EnumerateFileSystemEntries(dirPath).Any();
    }   
    
}
