/*
 * Rolls the installation back to the previous version folder. It finds the sibling folder with the
 * highest version, points three 32-bit LocalMachine registry values at it, and renames the
 * UpdateFix exe. It then moves the current folder's contents into a RollBack-suffixed sibling and
 * finally starts a batch file that deletes the old folder after a delay while this process exits.
 * The stages run in that order and each one stops the rollback with a Report if it fails. If the
 * registry write fails, nothing on disk has been touched yet.
 */
using System.Diagnostics;
using System.Text;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Sytazo.IxvaVex.UpdateFix.Configurations;
using Sytazo.IxvaVex.UpdateFix.Utils;

namespace Sytazo.IxvaVex.UpdateFix.Tasks;

internal class RollBackTask : IUpdateFixTask
{
    /// <summary>
    /// Executable name that must exist inside the old version folder before any registry value is
    /// written.
    /// </summary>
    private const string IxvaVex = "IxvaVex.exe";

    private const string SIARegistry = @"Software\Velsatec\IxvaVex";
    /// <summary>
    /// Public so that CleanRollBackFolderTask can find these folders. Folders with this suffix are
    /// skipped when choosing the version to roll back to.
    /// </summary>
    public const string RollBackSuffix = "RollBack";

    public void Run(Context context)
    {
        LogHelper.Log("RollBack Begin.");
        try
        {

            // The exe path is the sibling Sia.UpdateFix.exe next to the executing assembly, so
            // currentDir is the running version folder and installDir holds every version folder.
            var exePath = GetCurrentExePath();
            var currentDir = Directory.GetParent(exePath);
            //遍历安装目录下的版本目录，获取上一个版本
            var installDir = currentDir.Parent;
            var lastVersionFolderPath = GetLastVersionSIAFolderPath(installDir, currentDir.Name);
            if (string.IsNullOrEmpty(lastVersionFolderPath))
            {
                LogHelper.Log("Can't find old version folder, End RollBack.");
                LogHelper.Report("RollBackFailed",
                    $"OldVersionNotFound {exePath} {currentDir?.FullName} {installDir?.FullName}");
                return;
            }
            LogHelper.Log("To get old version...");
            // Version is the text after the last underscore, for example
            // "IxvaVex_1.2.3" gives "1.2.3"; a path ending in an underscore yields
            // empty and aborts.
            var oldVersion = lastVersionFolderPath?.Remove(0, lastVersionFolderPath.LastIndexOf('_') + 1);
            if (string.IsNullOrEmpty(oldVersion))
            {
                LogHelper.Log("Can't parse old version, End RollBack.");
                LogHelper.Report("RollBackFailed", "CantParseVersion");
                return;
            }
            LogHelper.Log($"Get old version {oldVersion}");
            LogHelper.Log($"SIAInstallDir {installDir.FullName}");
            // Registry values are rewritten before any file moves, so if this fails the
            // installation on disk is unchanged.
            if (!TryRollBackRegistry(lastVersionFolderPath, oldVersion, out var rbMes))
            {
                LogHelper.Log("RollBack Registry Failed, End RollBack.");
                LogHelper.Report("RollBackFailed", rbMes + " oldVersion:" + oldVersion);
                return;
            }

            // When the move fails the registry already points at the old version, and the current
            // folder may be partly moved. This branch only logs and reports it.
            if (!TryMoveCurrentFolder(currentDir.FullName, exePath, out var toDelFolder, out var moveFailureMessage))
            {
                LogHelper.Log("TryMoveCurrentFolder Failed.");
                LogHelper.Log("RollBack End.");
                LogHelper.Report("RollBackMoveFolderFailed", moveFailureMessage);
            }
            else
            {
                LogHelper.Log($"RollBack to {oldVersion} Success");
                LogHelper.Report("RollBackSuccess", $"RollBack to {oldVersion} Success");
                // Does not return: the process exits inside this call.
                RemoveFolderByBatAndExit(currentDir.FullName, toDelFolder);
            }
        }
        catch (Exception e)
        {
            LogHelper.Report("RollBackFailed", e.Message + " " + e.StackTrace);
            LogHelper.Log($"RollBack Failed. {e}");
        }
    }
    
    public void Uninstall(Context context)
    {
    }

    private string GetCurrentExePath()
    {
        // Location is the assembly's file path, so Parent below is its containing folder, not the
        // folder above it.
        string currentExePath = Assembly.GetExecutingAssembly().Location;
        DirectoryInfo directory = new DirectoryInfo(currentExePath);
        return Path.Combine(directory.Parent.FullName, "Sia.UpdateFix.exe");
    }
    private void RemoveFolderByBatAndExit(string toBeDelFolder, string destFolder)
    {
        // 启动批处理 延时约4S后删除文件夹
        var batFile = Path.Combine(destFolder, "delFolder.bat");

        try
        {
            LogHelper.Log($"create bat file {batFile} , to del {toBeDelFolder}");
            var sw = new StreamWriter(batFile, false,Encoding.ASCII);
            // Pinging localhost four times is used as a sleep so this process can exit and release
            // its files before rd runs.
            sw.WriteLine("ping 127.0.0.1 -n 4 -w 1000 > nul");
            sw.WriteLine($"rd /s /q \"{toBeDelFolder}\"");
            // Closing flushes the file before cmd reads it. If writing fails, the run step below
            // still tries to start it, and the process still exits.
            sw.Close();
            LogHelper.Log($"create bat file success");
        }
        catch (Exception ex)
        {
            LogHelper.Log($"create bat file Failed , {ex}");
        }
        
        try
        {
            LogHelper.Log($"run bat file \"{batFile}\"");
            var startInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = $"/c \"{batFile}\"",
                WorkingDirectory = destFolder,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            LogHelper.Log($"run bat file failed. {ex}");
        }
        LogHelper.Log($"To Exit.");
        // The exit code is 0 whether or not the batch file could be started.
        Environment.Exit(0);
    }

    /// <summary>
    /// Picks the folder with the highest version after the last underscore, so "_10.0" sorts above
    /// "_9.0"; returns null when no other versioned folder exists.
    /// </summary>
    private string GetLastVersionSIAFolderPath(DirectoryInfo installDir, string currentDirName)
    {
        // Folders already renamed with the RollBack suffix are skipped: their "version" is a time.
        var lastDir = installDir.GetDirectories()
            .Where(d => d.Name != currentDirName && d.Name.Contains("IxvaVex_") && !d.Name.Contains(RollBackSuffix)).Select(d=>d.Name)
            .OrderByDescending(s => Version.TryParse(s.Remove(0, s.LastIndexOf('_') + 1), out var v) ? v : null).ThenByDescending(s => s).Select(s=>s).FirstOrDefault();
        if (!string.IsNullOrEmpty(lastDir))
        {
            return Path.Combine(installDir.FullName, lastDir);
        }
        return null;
    }

    // 设置上个版本原先的注册表值 actualExePath
    private bool TryRollBackRegistry(string lastVersionFolderPath, string oldVersion, out string message)
    {
        try
        {
            var msg = new StringBuilder();

            // Rollback stops before any registry write if the old folder has no main executable.
            var oldActualExePath = Path.Combine(lastVersionFolderPath, IxvaVex);
            if (!File.Exists(oldActualExePath))
            {
                LogHelper.Log($"oldActualExePath not Exist: {oldActualExePath}");
                message = $"oldActualExePath not Exist";
                return false;
            }
            // All three writes are attempted even after one fails, so the registry may be partly
            // rolled back. Each failure adds one line to message.
            bool ret = true;
            LogHelper.Log("To RollBack Registry ActualExePath");
            if (!RegistryScripts.Write32(RegistryHive.LocalMachine, SIARegistry, "ActualExePath",
                    oldActualExePath))
            {
                LogHelper.Log("Write registry ActualExePath failed.");
                msg.AppendLine("Write actualExePath registry failed");
                ret = false;
            }
            LogHelper.Log("RollBack Registry ActualExePath Finish");

            LogHelper.Log("To RollBack Registry VersionPath");
            if (!RegistryScripts.Write32(RegistryHive.LocalMachine, SIARegistry, "VersionPath",
                    lastVersionFolderPath))
            {
                LogHelper.Log("Write registry VersionPath failed.");
                msg.AppendLine("Write registry VersionPath failed");
                ret = false;
            }
            LogHelper.Log("RollBack Registry VersionPath Finish");
            LogHelper.Log("To RollBack Registry Version");
            if (!RegistryScripts.Write32(RegistryHive.LocalMachine, SIARegistry, "Version",
                    oldVersion))
            {
                LogHelper.Log("Write registry Version failed.");
                msg.AppendLine("Write registry Version failed");
                ret = false;
            }
            LogHelper.Log("RollBack Registry Version Finish");
            message = msg.ToString();
            return ret;
        }
        catch (Exception exception)
        {
            message = $"TryRollBackRegistry Failed. {exception}";
            LogHelper.Log(message);
        }

        // Reached only after an exception. message is already set in the catch.
        return false;
    }

    private bool TryMoveCurrentFolder(string folderPath, string currentExePath, out string destDir, out string message)
    {
        try
        {
            message = string.Empty;
            // For example, at 14:05:09 temp is "RollBack_14-05-09".
            var temp = RollBackSuffix + "_" + DateTime.Now.ToString("HH-mm-ss");
            
            LogHelper.Log("rename current exeFileName to " + currentExePath + "_" + temp);
            // The exe is renamed first, to for example "Sia.UpdateFix.exe_RollBack_14-05-09". It
            // then moves with the other files below.
            File.Move(currentExePath, currentExePath + "_" + temp);
            var currentDir = new DirectoryInfo(folderPath);
            // folderPath is absolute, so Path.Combine returns its second argument unchanged. For
            // example, "D:\Inst\IxvaVex_1.2.3" gives the sibling
            // "D:\Inst\IxvaVex_1.2.3_RollBack_14-05-09".
            destDir = Path.Combine(currentDir.Parent.FullName, folderPath+"_" + temp);
            LogHelper.Log("create destDir: " + destDir);
            Directory.CreateDirectory(destDir);
            LogHelper.Log("Move all files and folders from currentDir to destDir");
            // Files that cannot be moved are skipped silently and stay in the original folder,
            // which the batch file later deletes.
            foreach (FileInfo file in currentDir.GetFiles())
            {
                try
                {
                    File.Move(file.FullName, Path.Combine(destDir, file.Name));
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            foreach (DirectoryInfo subDir in currentDir.GetDirectories())
            {
                try
                {
                    Directory.Move(subDir.FullName, Path.Combine(destDir, subDir.Name));
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Returns true even if some files or subfolders could not be moved.
            return true;
        }
        catch (Exception exception)
        {
            destDir = string.Empty;
            message = $"DeleteFolder Failed! {exception}";
            LogHelper.Log(message);
        }

        return false;
    }
}
