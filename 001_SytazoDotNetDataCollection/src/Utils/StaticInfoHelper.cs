/*
 * Supplies machine and runtime identification strings for log records. NdpVersion and MacAddress
 * return fixed literals. GetMacAddressId reads the MAC address of the first IP-enabled network
 * adapter through WMI, caches it in _macId, and queries only when the Winmgmt service reports
 * Running.
 */
using System;
using System.Linq;
using System.Management;
using System.ServiceProcess;

namespace Sytazo.DotNet.DataCollection.Utils
{
    internal class StaticInfoHelper
    {
        private static string _macId = "";
        private static string _ndpVersion = "";

        internal static string NdpVersion
        {
            get
            {
                try
                {
                    return "NET_CORE_APP";
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    return string.Empty;
                }
            }
        }

        internal static string MacAddress => "Empty_Under_Net_Core_App";

        private static bool IsWindowsManagementInstrumentationAvailable
        {
            get
            {
                // ServiceController throws when the service is missing or the platform does not
                // support it; any exception here means WMI is treated as unavailable.
                try
                {
                    using (var sc = new ServiceController("Winmgmt"))
                    {
                        return sc.Status == ServiceControllerStatus.Running;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取 Mac 地址标识符
        /// </summary>
        /// <returns></returns>
        private static string GetMacAddressId()
        {
            // Only a non-blank result is cached, so a lookup that returned empty runs the WMI
            // query again on the next call.
            if (!string.IsNullOrWhiteSpace(_macId))
            {
                return _macId;
            }

            try
            {
                if (!IsWindowsManagementInstrumentationAvailable)
                {
                    return string.Empty;
                }

                using (var mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                {
                    foreach (var mo in mc.GetInstances().OfType<ManagementObject>())
                    {
                        using (mo)
                        {
                            // The first IP-enabled adapter decides the result: if its MacAddress
                            // is null, the method returns empty without looking at later adapters.
                            if ((bool)mo["IPEnabled"])
                            {
                                if (null == mo["MacAddress"])
                                {
                                    return string.Empty;
                                }

                                // Upper-casing gives one spelling for the cached value.
                                _macId = mo["MacAddress"].ToString().ToUpper();
                                return _macId;
                            }
                        }
                    }
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Errors are written to the console and turned into an empty result.
                Console.WriteLine(ex);
                return string.Empty;
            }
        }
    }
}
