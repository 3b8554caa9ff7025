using System.Diagnostics;
using Sytazo.IxvaVex.UpdateFix.Utils;

namespace Sytazo.IxvaVex.UpdateFix.Tasks;

/// <summary>
/// Silently runs the old presentation add-on's uninstaller if one is found; it does nothing
/// otherwise.
/// </summary>
internal class UninstallOldPptAssistantTask : IUpdateFixTask
{
    public void Run(Context context)
    {
        // 通过注册表获取并执行 Uninstall.exe /S
        var sub = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{958764e5-bbb2-43c1-1234-8d454abd130a}";
        
        // Reads the 32-bit registry view, where an x86 installer registers on 64-bit Windows.
        var path = Microsoft.Win32.RegistryKey
            .OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32)
            .OpenSubKey(sub)
            ?.GetValue("UninstallString")
            ?.ToString();

        if (string.IsNullOrEmpty(path))
        {
            path = @"C:\Program Files (x86)\Velsatec\PPTService\Uninstall.exe";
        }
        
        if (File.Exists(path))
        {
            try
            {
                LogHelper.Log("[UninstallOldPptAssistant] Start Uninstall", $"{path} /S");
                // UninstallString is used as a file path, so a value carrying quotes or arguments
                // fails the File.Exists check and is skipped.
                var process = Process.Start(path, "/S");
                // Waits at most two minutes; a slower uninstall keeps running after this task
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
