/*
 * Packs the host's addresses, ports, Wi-Fi credentials, a token and the user id into the query of
 * a fixed base URL, and renders such strings as QR images with QrCoder. GetQrCodeString gathers
 * the parts; GetExtensionBytes, GetIPBytes and IPToEncodedBytes build the binary fields, which are
 * sent Base64-encoded. A null network list or any failure gives back the bare base URL. The
 * GetQrCode overloads fall back to a QR image of that URL when rendering fails.
 */
using Sytazo.NorvavanNote.Utils;
using Sytazo.IO;
using Sytazo.QrCode;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Media;

namespace Sytazo.IxvaVex.UI.Connection
{
    internal static class ConnectionQrCodeGenerator
    {
        /// <summary>
        /// Returned alone as the empty QR string and used as the prefix of every full string.
        /// </summary>
        private const string BaseUrl = "https://qrcode.example/connect";
        public static string GetEmptyQrCodeString()
        {
            return BaseUrl;
        }

        public static ImageSource GetEmptyQrCode()
        {
            return QrCoder.Make(BaseUrl);
        }

        public static string GetQrCodeString(IEnumerable<NetworkInfo> networkInfos, string ssid, string pass, short token)
        {
            if (networkInfos == null)
            {
                Log.Info("[ConnectionQrCodeGenerator] GetQrCodeString: networkInfos is null, returning empty QR code");
                return GetEmptyQrCodeString();
            }

            try
            {
                // The list is materialized once, so the log line and the IP encoding enumerate the
                // same items.
                var networkInfoList = networkInfos.ToList();
                Log.Info($"[ConnectionQrCodeGenerator] GetQrCodeString enter: networkInfos Count={networkInfoList.Count}, IPs=[{string.Join(",", networkInfoList.Select(x => $"{x.IPAddress}({x.NetworkType})"))}]");
                var extensionBytes = GetExtensionBytes(token);
                var ipBytes = GetIPBytes(networkInfoList);
                var socketManager = Composition.Container.Current.Get<ISocketServerManager>();
                Log.Info($"[ConnectionQrCodeGenerator] GetQrCodeString: StaticPort={socketManager.StaticPort}, Port={socketManager.Port}");
                // Holds two big-endian 16-bit values, StaticPort then Port. For example, port 8080
                // (0x1F90) becomes 0x1F, 0x90. Only the low 16 bits of each port are kept.
                var portBytes = new byte[4]
                {
                    (byte) (socketManager.StaticPort >> 8), (byte) (socketManager.StaticPort),
                    (byte) (socketManager.Port >> 8), (byte) (socketManager.Port)
                };
                var userId = Composition.Container.Current.Get<IInstantMessageProvider>().CurrentUserId ?? string.Empty;
                var sb = new StringBuilder();
                // e, i and o are always present; s, p and d are appended only when non-empty.
                sb.Append($"{BaseUrl}?e={Convert.ToBase64String(extensionBytes)}&i={Convert.ToBase64String(ipBytes)}&o={Convert.ToBase64String(portBytes)}");
                if (!string.IsNullOrEmpty(ssid))
                {
                    sb.Append($"&s={Uri.EscapeDataString(ssid)}");
                }

                if (!string.IsNullOrEmpty(pass))
                {
                    sb.Append($"&p={Uri.EscapeDataString(pass)}");
                }

                if (!string.IsNullOrEmpty(userId))
                {
                    sb.Append($"&d={userId}");
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                Log.Error("[ConnectionQrCodeGenerator] GetQrCodeString Failed", ex);
                return GetEmptyQrCodeString();
            }
        }

        public static ImageSource GetQrCode(IEnumerable<NetworkInfo> networkInfos, string ssid, string pass, short token)
        {
            try
            {
                return QrCoder.Make(GetQrCodeString(networkInfos, ssid, pass, token));
            }
            catch (Exception ex)
            {
                Log.Error("[ConnectionQrCodeGenerator] GetQrCode Failed", ex);
                return GetEmptyQrCode();
            }
        }

        public static ImageSource GetQrCode(string qrCodeString)
        {
            try
            {
                return QrCoder.Make(qrCodeString);
            }
            catch (Exception ex)
            {
                Log.Error("[ConnectionQrCodeGenerator] GetQrCode Failed", ex);
                return GetEmptyQrCode();
            }
        }

        private static byte[] GetIPBytes(IEnumerable<NetworkInfo> networkInfos)
        {
            // Entries are concatenated in list order with no count or separator. Each IPv4 entry
            // adds 5 bytes, and any other entry adds none.
            List<byte> ipBytes = new();
            foreach (var networkInfo in networkInfos)
            {
                ipBytes.AddRange(IPToEncodedBytes(networkInfo.IPAddress, networkInfo.NetworkType));
            }

            return ipBytes.ToArray();
        }

        private static IEnumerable<byte> IPToEncodedBytes(string ipString, NetworkType networkType)
        {
            // Bit 0 marks Eth, bit 1 Netcom and bit 2 SoftAP. The Eth test compares only the low
            // 16 bits of the type, while the other two test flags.
            byte extraBytes = 0;

            //检查设置byte前7位
            if ((((int) networkType) & 0xFFFF) == (int) NetworkType.Eth)
            {
                extraBytes |= (1 << 0);
            }

            if (networkType.HasFlag(NetworkType.Netcom))
            {
                extraBytes |= (1 << 1);
            }

            if (networkType.HasFlag(NetworkType.SoftAP))
            {
                extraBytes |= (1 << 2);
            }

            if (IPAddress.TryParse(ipString, out var ipAddress))
            {
                if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    var ipBytes = ipAddress.GetAddressBytes();
                    return new byte[] { extraBytes }.Concat(ipBytes);
                }
            }

            Log.Warn("[ConnectionQrCodeGenerator] Parse ip failed: " + ipString);
            // IPv6 or unparseable addresses are logged and left out, so the QR code can list fewer
            // hosts than networkInfos holds.
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Returns four bytes: the constant 3, then 1 on Windows 10 or later and 0 otherwise, then
        /// the token low byte first. For example, token 0x1234 gives 34 12.
        /// </summary>
        private static byte[] GetExtensionBytes(short token)
        {
            return new byte[]
            {
                0x03,
                (byte) (Environment.OSVersion.Version.Major >= 10 ? 1 : 0),
                (byte) token,
                (byte) (token >> 8),
            };
        }
    }
}
