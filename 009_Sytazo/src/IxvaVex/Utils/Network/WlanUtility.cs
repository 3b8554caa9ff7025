using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Sytazo.IO;

namespace Sytazo.IxvaVex.Utils.Network;

/// <summary>
/// Reads the current Wi-Fi connection of an adapter through the Windows WLAN API (wlanapi.dll).
/// </summary>
public static class WlanUtility
{
    private const int CurrentConnectionOpcode = 7;
    private const int ProfileNameOffset = 8;
    private const int SsidLengthOffset = ProfileNameOffset + 256 * 2;
    private const uint GetPlaintextKeyFlag = 4;

    /// <summary>
    /// Returns null when the adapter is not connected or the WLAN service is not available. The
    /// password is read from the profile as plain text, which Windows grants to administrators.
    /// </summary>
    public static WlanInfo? GetCurrentWlanInfo(Guid adapterId)
    {
        var client = IntPtr.Zero;
        var connection = IntPtr.Zero;
        try
        {
            if (WlanOpenHandle(2, IntPtr.Zero, out _, out client) != 0)
            {
                return null;
            }

            if (WlanQueryInterface(client, ref adapterId, CurrentConnectionOpcode, IntPtr.Zero, out _, out connection, IntPtr.Zero) != 0)
            {
                return null;
            }

            var profileName = Marshal.PtrToStringUni(connection + ProfileNameOffset) ?? string.Empty;
            var ssidLength = Math.Min(Marshal.ReadInt32(connection + SsidLengthOffset), 32);
            var ssid = new byte[ssidLength];
            Marshal.Copy(connection + SsidLengthOffset + 4, ssid, 0, ssidLength);

            return new WlanInfo { SSID = Encoding.UTF8.GetString(ssid), Password = GetPassword(client, adapterId, profileName) };
        }
        catch (Exception ex)
        {
            Log.Warn("[WlanUtility] GetCurrentWlanInfo failed", ex);
            return null;
        }
        finally
        {
            if (connection != IntPtr.Zero)
            {
                WlanFreeMemory(connection);
            }

            if (client != IntPtr.Zero)
            {
                WlanCloseHandle(client, IntPtr.Zero);
            }
        }
    }

    private static string? GetPassword(IntPtr client, Guid adapterId, string profileName)
    {
        var flags = GetPlaintextKeyFlag;
        if (WlanGetProfile(client, ref adapterId, profileName, IntPtr.Zero, out var xml, ref flags, out _) != 0)
        {
            return null;
        }

        try
        {
            var match = Regex.Match(Marshal.PtrToStringUni(xml) ?? string.Empty, "<keyMaterial>(.*?)</keyMaterial>");
            return match.Success ? match.Groups[1].Value : null;
        }
        finally
        {
            WlanFreeMemory(xml);
        }
    }

    [DllImport("wlanapi.dll")]
    private static extern int WlanOpenHandle(uint clientVersion, IntPtr reserved, out uint negotiatedVersion, out IntPtr clientHandle);

    [DllImport("wlanapi.dll")]
    private static extern int WlanCloseHandle(IntPtr clientHandle, IntPtr reserved);

    [DllImport("wlanapi.dll")]
    private static extern int WlanQueryInterface(IntPtr clientHandle, ref Guid interfaceGuid, int opCode, IntPtr reserved,
        out int dataSize, out IntPtr data, IntPtr opcodeValueType);

    [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
    private static extern int WlanGetProfile(IntPtr clientHandle, ref Guid interfaceGuid, string profileName, IntPtr reserved,
        out IntPtr profileXml, ref uint flags, out uint grantedAccess);

    [DllImport("wlanapi.dll")]
    private static extern void WlanFreeMemory(IntPtr memory);
}
