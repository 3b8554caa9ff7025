// Stand-in for Sytazo.Hotspot.Win10Hotspot.Win10HotspotHelper: the facade over the Windows 10 hotspot
// plug-in (003, assembly Sytazo.Hotspot.Win10Hotspot, deployed beside the program with the WinRT
// projection it needs), which it loads by name. Off Windows 10, or without the plug-in, it reports
// not supported.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading.Tasks;

namespace Sytazo.Hotspot.Win10Hotspot
{
    public class Win10HotspotHelper
    {
        private const string ImplTypeName = "Sytazo.Hotspot.Win10Hotspot.Win10HotspotHelperImpl, Sytazo.Hotspot.Win10Hotspot";

        /// <summary>
        /// The program's dependency list does not name the plug-in and its WinRT assemblies, so
        /// they are found beside the program.
        /// </summary>
        private static readonly string[] PluginAssemblies = { "Sytazo.Hotspot.Win10Hotspot", "Microsoft.Windows.SDK.NET", "WinRT.Runtime" };

        private static readonly Lazy<Type?> ImplType = new(() =>
        {
            if (!OperatingSystem.IsWindowsVersionAtLeast(10, 0, 10240))
            {
                return null;
            }

            try
            {
                AssemblyLoadContext.Default.Resolving += LoadPluginAssembly;
                return Type.GetType(ImplTypeName, false);
            }
            catch (Exception ex)
            {
                HotspotLog.Warn("Load Win10Hotspot Failed:", ex);
                return null;
            }
        });

        private readonly IWin10HotspotHelper? _impl;

        private static Assembly? LoadPluginAssembly(AssemblyLoadContext context, AssemblyName name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return PluginAssemblies.Contains(name.Name) && File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
        }

        public Win10HotspotHelper()
        {
            if (ImplType.Value is { } type)
            {
                try
                {
                    _impl = Activator.CreateInstance(type, true) as IWin10HotspotHelper;
                }
                catch (Exception ex)
                {
                    HotspotLog.Warn("Create Win10Hotspot Failed:", ex);
                }
            }
        }

        public static Task<bool> CheckIsSupported() => Task.FromResult(ImplType.Value != null && HasWlanAdapter());

        public static bool HasWlanAdapter()
            => NetworkInterface.GetAllNetworkInterfaces().Any(x => x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);

        public Task<HotspotStatus> GetHotSpotStatusAsync() => _impl?.GetHotSpotStatusAsync() ?? Task.FromResult(HotspotStatus.Unknown);

        public Task<(string ssid, string password)> GetHotSpotSSIDAndPasswordAsync()
            => _impl?.GetHotSpotSSIDAndPasswordAsync() ?? Task.FromResult<(string, string)>((null!, null!));

        public Task<bool> StartHotSpotAsync() => _impl?.StartHotSpotAsync() ?? Task.FromResult(false);

        public void StartWifiDirectHotSpot(string ssid, string password) => _impl?.StartWifiDirectHotSpot(ssid, password);
    }
}
