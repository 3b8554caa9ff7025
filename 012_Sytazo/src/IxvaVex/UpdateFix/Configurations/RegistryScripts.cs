using Microsoft.Win32;
using Sytazo.IxvaVex.UpdateFix.Utils;

namespace Sytazo.IxvaVex.UpdateFix.Configurations;

internal static class RegistryScripts
{
    /// <summary>
    /// Writes a string value in the 32-bit registry view, creating the key if needed; false when the
    /// write fails (for example without administrator rights).
    /// </summary>
    public static bool Write32(RegistryHive hive, string subKey, string name, string value)
    {
        try
        {
            using var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32);
            using var key = baseKey.CreateSubKey(subKey, true);
            key.SetValue(name, value, RegistryValueKind.String);
            return true;
        }
        catch (Exception e)
        {
            LogHelper.Log($"Write32 {hive}\\{subKey} {name} Failed", e.ToString());
            return false;
        }
    }
}
