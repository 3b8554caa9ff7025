using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Sytazo.IO;

namespace Sytazo.IxvaVex.Utils.Network;

/// <summary>
/// Reads the current Wi-Fi of an adapter through the Windows WLAN API.
/// </summary>
public static class WlanUtility
{
    /// <summary>
    /// Returns null when the adapter is not connected or the WLAN service is not available. The
    /// password comes from the connection's profile; it is in plain text only for an elevated
    /// process, otherwise it stays null.
    /// </summary>
    public static WlanInfo GetCurrentWlanInfo(Guid adapterGuid)
    {
        var handle = IntPtr.Zero;
        var data = IntPtr.Zero;
        try
        {
            if (WlanOpenHandle(2, IntPtr.Zero, out _, out handle) != 0)
            {
                return null;
            }

            if (WlanQueryInterface(handle, ref adapterGuid, WlanIntfOpcodeCurrentConnection, IntPtr.Zero, out _, out data, IntPtr.Zero) != 0)
            {
                return null;
            }

            var attributes = Marshal.PtrToStructure<WLAN_CONNECTION_ATTRIBUTES>(data);
            var ssid = Encoding.UTF8.GetString(attributes.dot11Ssid.ucSSID, 0, (int)Math.Min(attributes.dot11Ssid.uSSIDLength, 32));
            string password = null;

            var flags = WlanProfileGetPlaintextKey;
            if (WlanGetProfile(handle, ref adapterGuid, attributes.strProfileName, IntPtr.Zero, out var profileXmlPtr, ref flags, out _) == 0)
            {
                var profileXml = Marshal.PtrToStringUni(profileXmlPtr) ?? string.Empty;
                WlanFreeMemory(profileXmlPtr);
                var match = Regex.Match(profileXml, "<protected>false</protected>\\s*<keyMaterial>(.*?)</keyMaterial>", RegexOptions.Singleline);
                if (match.Success)
                {
                    password = match.Groups[1].Value;
                }
            }

            return new WlanInfo
            {
                SSID = ssid,
                Password = password
            };
        }
        catch (Exception ex)
        {
            Log.Warn("[WlanUtility] GetCurrentWlanInfo Failed", ex);
            return null;
        }
        finally
        {
            if (data != IntPtr.Zero)
            {
                WlanFreeMemory(data);
            }

            if (handle != IntPtr.Zero)
            {
                WlanCloseHandle(handle, IntPtr.Zero);
            }
        }
    }

    private const int WlanIntfOpcodeCurrentConnection = 7;
    private const int WlanProfileGetPlaintextKey = 4;

    [StructLayout(LayoutKind.Sequential)]
    private struct DOT11_SSID
    {
        public uint uSSIDLength;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ucSSID;
    }

    /// <summary>
    /// Only the leading members of the native structure, up to the SSID, are read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WLAN_CONNECTION_ATTRIBUTES
    {
        public int isState;
        public int wlanConnectionMode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strProfileName;

        public DOT11_SSID dot11Ssid;
    }

    [DllImport("wlanapi.dll")]
    private static extern int WlanOpenHandle(uint dwClientVersion, IntPtr pReserved, out uint pdwNegotiatedVersion, out IntPtr phClientHandle);

    [DllImport("wlanapi.dll")]
    private static extern int WlanCloseHandle(IntPtr hClientHandle, IntPtr pReserved);

    [DllImport("wlanapi.dll")]
    private static extern int WlanQueryInterface(IntPtr hClientHandle, ref Guid pInterfaceGuid, int opCode, IntPtr pReserved, out int pdwDataSize, out IntPtr ppData, IntPtr pWlanOpcodeValueType);

    [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
    private static extern int WlanGetProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName, IntPtr pReserved, out IntPtr pstrProfileXml, ref int pdwFlags, out int pdwGrantedAccess);

    [DllImport("wlanapi.dll")]
    private static extern void WlanFreeMemory(IntPtr pMemory);
}
