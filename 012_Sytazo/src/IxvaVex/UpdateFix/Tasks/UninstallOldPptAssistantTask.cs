/*
 * Silently uninstalls an older product. It reads the UninstallString of a fixed uninstall key in
 * the 32-bit LocalMachine view and reduces it to the executable path. If that path is missing or
 * the file does not exist, it falls back to a fixed Program Files path. The executable is run with
 * /S, and the task waits up to two minutes. Launch errors are logged, but registry read errors are
 * not caught.
 */
using System.Diagnostics;
using Sytazo.IxvaVex.UpdateFix.Utils;

namespace Sytazo.IxvaVex.UpdateFix.Tasks;

internal class UninstallOldPptAssistantTask : IUpdateFixTask
{
    public void Run(Context context)
    {
        // 通过注册表获取并执行 Uninstall.exe /S
        var sub = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{958764e5-bbb2-43c1-1234-8d454abd130a}";
        
        var path = Microsoft.Win32.RegistryKey
            .OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32)
            .OpenSubKey(sub)
            ?.GetValue("UninstallString")
            ?.ToString();

        path = path?.Trim();
        if (!string.IsNullOrEmpty(path) && path.StartsWith("\""))
        {
            var end = path.IndexOf('"', 1);
            path = end > 0 ? path.Substring(1, end - 1) : path.Trim('"');
        }
        else if (!string.IsNullOrEmpty(path))
        {
            var exe = path.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            if (exe > 0) path = path.Substring(0, exe + 4);
        }

        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            path = @"C:\Program Files (x86)\Velsatec\PPTService\Uninstall.exe";
        }
        
        if (File.Exists(path))
        {
            try
            {
                LogHelper.Log("[UninstallOldPptAssistant] Start Uninstall", $"{path} /S");
                // Only the executable part of UninstallString is run, with /S; any arguments
                // it carried are not passed.
                var process = Process.Start(path, "/S");
                // Waits 120000 ms at most. On timeout the uninstaller keeps running and the task
                // returns.
                process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
            }
            catch (Exception e)
            {
                LogHelper.Log("[UninstallOldPptAssistant] Fail", e.ToString());
            }
        }
    }

    public void Uninstall(Context context) { }
}
