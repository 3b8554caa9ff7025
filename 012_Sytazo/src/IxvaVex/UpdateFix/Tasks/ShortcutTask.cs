/*
 * Creates an all-users desktop shortcut to the context's startup file and copies it into a product
 * folder under the common Start Menu. Uninstall deletes both shortcuts and removes the Start Menu
 * folder once it is empty. Both methods get their paths from GetShortcutPath, which also creates
 * the Start Menu folder, even during Uninstall. Run lets exceptions propagate, while Uninstall
 * logs them.
 */
using System.IO;
using System.Linq;
using Sytazo.IxvaVex.UpdateFix.Utils;

namespace Sytazo.IxvaVex.UpdateFix.Tasks;

internal class ShortcutTask : IUpdateFixTask
{
    public void Run(Context context)
    {
        var startupFile = context.AppStartupFile;
        var (shortcutPath, startMenuShortcutPath) = GetShortcutPath(context);

        LogHelper.Log($"[ShortcutTask] CreateShortcut {shortcutPath} {startupFile}");
        ShortcutHelper.CreateShortcut(shortcutPath, startupFile.FullName, string.Empty);
        LogHelper.Log($"[ShortcutTask] CreateStartMenu {startMenuShortcutPath} {startupFile}");
        // The copy overwrites an existing Start Menu shortcut, so running again replaces it.
        File.Copy(shortcutPath, startMenuShortcutPath, true);
    }

    public void Uninstall(Context context)
    {
        try
        {
            var (shortcutPath, startMenuShortcutPath) = GetShortcutPath(context);

            if (File.Exists(shortcutPath))
            {
                File.Delete(shortcutPath);
            }

            if (File.Exists(startMenuShortcutPath))
            {
                File.Delete(startMenuShortcutPath);
                var parentPath = Path.GetDirectoryName(startMenuShortcutPath);
                // The folder is removed only when nothing else is left in it, so other shortcuts
                // there are kept.
                if (Directory.Exists(parentPath) && !Directory.GetFileSystemEntries(parentPath).Any())
                {
                    Directory.Delete(parentPath);
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Log(ex.Message, ex.ToString());
        }
    }

    private (string shortcutPath, string startMenuShortcutPath) GetShortcutPath(Context context)
    {
        var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
        var shortcutFileName = Context.ShortcutFileName;
        // EndsWith here is case-sensitive, so "IxvaVex" becomes "IxvaVex.lnk" but "IxvaVex.LNK"
        // becomes "IxvaVex.LNK.lnk".
        if (!shortcutFileName.EndsWith(".lnk"))
        {
            shortcutFileName += ".lnk";
        }

        var shortcutPath = Path.Combine(desktopPath, shortcutFileName);
        // Path is common Start Menu, then a fixed vendor folder, then the product display name.
        var startMenuPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "希沃软件", Context.ProductDisplayName);
        Directory.CreateDirectory(startMenuPath);
        var startMenuShortcutPath = Path.Combine(startMenuPath, shortcutFileName);
        return (shortcutPath, startMenuShortcutPath);
    }
}
