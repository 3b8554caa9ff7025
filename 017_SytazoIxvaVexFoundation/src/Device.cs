/*
 * Produces the device identifier used in event reports. It is the MAC address of the first
 * suitable network adapter, exposed only as a lowercase hex MD5 digest. Every read of
 * DeviceCodeMd5 calls GetMac. GetMac returns the address stored in DeviceInfoConfiguration when
 * one exists, and otherwise queries the system and writes the result back, so later runs keep the
 * first address found.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Sytazo.IxvaVex.Api.SIA;

namespace Sytazo.IxvaVex.Foundation;

public class Device
{
    /// <summary>
    ///  设备码，默认为Mac地址
    /// </summary>
    private static string DeviceCode => GetMac();

    /// <summary>
    ///  设备码md5
    /// </summary>
    public static string DeviceCodeMd5 => Md5Str(DeviceCode);

    /// <summary>
    /// Hashes the ASCII bytes of the input and writes each of the 16 digest bytes as two lowercase
    /// hex digits, giving 32 characters. Any exception, such as a null input, yields null.
    /// </summary>
    private static string Md5Str(string str)
    {
        try
        {
            using var md5 = MD5.Create();
            var result = md5.ComputeHash(Encoding.ASCII.GetBytes(str));
            var sb = new StringBuilder();
            foreach (var t in result)
            {
                sb.AppendFormat("{0:x2}", t);
            }

            return sb.ToString();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    ///  获取设备的Mac地址
    /// </summary>
    private static string GetMac()
    {
        var lastMac = AppConfigurator.Of<DeviceInfoConfiguration>().Mac;
        if (!string.IsNullOrWhiteSpace(lastMac))
        {
            return lastMac;
        }

        // When no adapter qualifies, a fixed fallback string is stored, so later reads return it
        // without querying the adapters again.
        var res = GetMacFromSystem() ?? "00:00:00:00:00:00";
        AppConfigurator.Of<DeviceInfoConfiguration>().Mac = res;
        return res;
    }

    private static string? GetMacFromSystem()
    {
        try
        {
            var netInterArr = NetworkInterface.GetAllNetworkInterfaces();
            if (netInterArr.Length == 0)
            {
                return null;
            }

            // Keeps adapters that are up, not loopback, have an IPv4 unicast address and whose
            // names contain none of the four excluded fragments, ignoring case. The loop returns
            // on its first match.
            foreach (var t in from nic in netInterArr
                     where nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
                     where nic.OperationalStatus == OperationalStatus.Up
                     where !nic.Name.Contains("VMware", StringComparison.OrdinalIgnoreCase)
                     where !nic.Name.Contains("Npcap", StringComparison.OrdinalIgnoreCase)
                     where !nic.Name.Contains("VirtualBox", StringComparison.OrdinalIgnoreCase)
                     where !nic.Name.Contains("Sangfor", StringComparison.OrdinalIgnoreCase)
                     where nic.GetIPProperties().UnicastAddresses.Any(temp =>
                         temp.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                     select nic)
            {
                var address = t.GetPhysicalAddress();
                // Writes each address byte as uppercase hex and joins the pairs with colons, so
                // bytes 0A 1B give "0A:1B".
                return string.Join(":", address.GetAddressBytes().Select(c => c.ToString("X2")));
            }
        }
        catch (Exception)
        {
        }

        return null;
    }
}
