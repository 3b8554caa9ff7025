namespace Sytazo.IxvaVex.UpdateFix.Utils;

internal static class ShortcutHelper
{
    /// <summary>
    /// Writes a .lnk through the Windows Script Host shell; an existing file is replaced.
    /// </summary>
    public static void CreateShortcut(string lnkPath, string target, string args)
    {
        var shellType = Type.GetTypeFromProgID("WScript.Shell", true);
        dynamic shell = Activator.CreateInstance(shellType);
        dynamic shortcut = shell.CreateShortcut(lnkPath);
        shortcut.TargetPath = target;
        shortcut.Arguments = args;
        shortcut.WorkingDirectory = Path.GetDirectoryName(target);
        shortcut.Save();
    }
}
