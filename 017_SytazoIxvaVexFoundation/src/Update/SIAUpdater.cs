/*
 * Keeps the application up to date. CheckAutoUpdate asks the update service for a newer version
 * and requests a silent install into this assembly's folder. It then polls the product's registry
 * version until it matches or InstallTimeout passes, and flags the update view model on a match.
 * If no install is in progress and no update-service version has been flagged, it falls back to
 * comparing against the official website. RestartLatestVersion later launches the executable path
 * recorded in the registry.
 */
using Sytazo.Composition;
using Sytazo.NorvavanUpdate3SDK;
using Sytazo.NorvavanUpdate3SDK.Context;
using Sytazo.IO;
using Sytazo.Net.WebServices;
using Sytazo.IxvaVex.Api.GuardConfigurations;
using Sytazo.IxvaVex.Api.SIA;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Api.StartupTaskFramework.CommandLines;
using Sytazo.IxvaVex.Api.TransferFunctions;
using Sytazo.IxvaVex.Foundation.Web.Update;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Sytazo.IxvaVex.Foundation.Update
{
    /// <summary>
    /// 小班助手本身的升级程序
    /// </summary>
    public static class SIAUpdater
    {
        /// <summary>
        /// True while a check is between requesting the install and finishing its registry wait;
        /// other checks read it to avoid starting a second install.
        /// </summary>
        static bool IsInstalling = false;
        /// <summary>
        /// Allows one holder at a time and is used only to make the test-and-set of IsInstalling
        /// atomic; it is not held during the install itself.
        /// </summary>
        static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1);

        /// <summary>
        /// A silent install that has not written the new registry version by then has failed, and
        /// the website check runs instead. Half the hour between update checks.
        /// </summary>
        static readonly TimeSpan InstallTimeout = TimeSpan.FromMinutes(30);

        /// <summary>
        /// 固定的间隔时间启动检测升级
        /// </summary>
        public static async Task CheckAutoUpdate()
        {
            // 提示用户的菜单
            IUpdateViewModel updateViewModel = Container.Current.Get<IUpdateViewModel>();
            var productName = AppInfo.ProductName;
            var norvavanUpdate3 = new NorvavanUpdate3(productName, AppInfo.Version, "<UPDATE_CLIENT_SECRET>"); // 用固定的类型上报升级
            // A null result, or one without Success, skips the install path and goes straight to
            // the website fallback below.
            var result = await norvavanUpdate3.GetUpdateInfoAsync();
            Log.Info($"[{nameof(SIAUpdater)}] 自动检测升级信息：{result?.Success} {result?.Data?.Delta} {result?.Data?.SrcVersionCode} {result?.Data?.DstVersionCode}");

            if (result != null && result.Success)
            {
                // An empty target version means no update is offered; CheckForUpdateComplete would
                // throw if given one.
                if (!string.IsNullOrEmpty(result.Data?.DstVersionCode))
                {
                    string newVersion = result.Data.DstVersionCode;
                    // 必须确保同一时刻只能有1个正在升级
                    await SemaphoreSlim.WaitAsync();
                    // A concurrent install is already running, so this check stops here; the
                    // semaphore is released before returning.
                    if (IsInstalling)
                    {
                        SemaphoreSlim.Release();
                        return;
                    }
                    // Set while the semaphore is still held, so a check that enters next sees the
                    // flag and returns.
                    IsInstalling = true;
                    SemaphoreSlim.Release();

                    // 现在都采用静默模式
                    // 如果静默升级失败，也就是说注册表的version没变化，则尝试窗口升级（由升级工具提供）
                    Log.Info($"[AutoUpdater] Start RequestInstall");
                    // The install is aimed at the folder this assembly was loaded from.
                    var installResult = await norvavanUpdate3.RequestInstallAsync(new InstallInfo
                    {
                        UpdateType = UpdateType.UPDATE,
                        InstallPath = Path.GetDirectoryName(typeof(SIAUpdater).Assembly.Location)
                    });
                    // The install result is only logged; whether the install succeeded is decided
                    // by the registry check below.
                    Log.Info($"[AutoUpdater] Finish RequestInstall. StateCode={installResult.Code};Message={installResult.Message}");

                    // Waits until the registry version equals the new version, or until
                    // InstallTimeout when the installer never writes it.
                    await CheckForUpdateComplete(productName, newVersion);

                    // The registry is read again because the wait also ends on timeout; only a
                    // matching version marks the view model as installed with the new version.
                    if (GetRegistryVersion(productName) == newVersion)
                    {
                        updateViewModel.IsInstalled = true;
                        updateViewModel.HasNewVersionFromMyou = true;
                        updateViewModel.NewVersion = newVersion;
                    }
                    // Cleared whether or not the install succeeded, so the next hourly check can
                    // try again.
                    IsInstalling = false;
                }
            }

            // 只有在没有升级信息或升级失败，才进行第二次检测
            if (IsInstalling || updateViewModel.HasNewVersionFromMyou)
                return;

            // HasNewVersionFromMyou stays true after an earlier successful install, so every later
            // check skips the website.
            if (CheckHasNewerFromOfficialWebsite(out var newVersionFromOfficial))
            {
                updateViewModel.NewVersion = newVersionFromOfficial;
                updateViewModel.HasNewVersionFromOfficialWebsite = true;
            }
        }

        /// <summary>
        /// 重启到最新的版本
        /// </summary>
        public static void RestartLatestVersion()
        {
            try
            {
                // A missing registry value gives null, and File.Exists(null) is false, so nothing
                // is started and the application only shuts down.
                var exePath = GetRegistryActualExePath(AppInfo.ProductName);
                if (File.Exists(exePath))
                {
                    // Both calls come before Process.Start, so the new process is launched only
                    // after the guard is stopped and the mutex is released.
                    GuardManager.KillGuard();
                    MutexHandler.ReleaseMutex();
                    _ = Process.Start(new ProcessStartInfo(exePath)
                    {
                        // 只需要负责启动，不需要把自己硬关闭，因为已经释放了 Mutex 互斥锁，启动的进程会找到最新的进程
                        Arguments = $"-StartMode {StartMode.OTARestart} -Pid {Environment.ProcessId}",
                        CreateNoWindow = true
                    });
                }
                // Runs even when no executable was found, so this method ends the current
                // application unless an exception is thrown first.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                Log.Error($"RestartLatestVersion Error", ex);
            }
        }

        /// <summary>
        /// Returns true with the website version only when that version is strictly newer than
        /// AppInfo.Version; otherwise newVersion stays empty.
        /// </summary>
        static bool CheckHasNewerFromOfficialWebsite(out string newVersion)
        {
            newVersion = string.Empty;
            var service = new WebService();
            // Waits on the request with .Result, so the calling thread is held until the website
            // answers.
            var response = service.GetAsync<CheckUpdateFromOfficialWebsiteResponse>(new CheckUpdateFromOfficialWebsiteRequest()).Result;
            // All four conditions must hold. Version compares component by component, so 1.10.0
            // counts as newer than 1.9.0, and a string that Version cannot parse throws.
            if (response.IsSuccessBusiness && response.IsSuccessStatusCode && response.SIAInfo != null &&
                // 需要判断 Version ，因为客户端版本号可能更高
                new Version(response.SIAInfo.Version) > new Version(AppInfo.Version))
            {
                newVersion = response.SIAInfo.Version;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 使用 RegistryVersion 方案进行当前版本检查
        /// 本质上会一直检测注册表 HKEY_LOCAL_MACHINE\SOFTWARE\Velsatec\IxvaVex 的 version 字段
        /// 这么做的原因是 <see cref="NorvavanUpdate3"/> 的实现。
        /// 最多检测 <see cref="InstallTimeout"/>。
        /// </summary>
        static async Task CheckForUpdateComplete(string productName, string newVersion)
        {
            if (string.IsNullOrEmpty(newVersion))
                throw new InvalidOperationException("待检测的新版本号不能为空。");

            await Task.Run(async () =>
            {
                // UtcNow keeps the deadline unaffected by local clock changes such as daylight
                // saving; at 500 ms per poll, 30 minutes allows about 3600 registry reads.
                var deadline = DateTime.UtcNow + InstallTimeout;
                while (GetRegistryVersion(productName) != newVersion && DateTime.UtcNow < deadline)
                {
                    await Task.Delay(500);
                }
            });
        }

        /// <summary>
        /// Both helpers read string values from the same product key through GetRegistryValue.
        /// </summary>
        static string GetRegistryVersion(string productName) => GetRegistryValue(productName, "version");

        static string GetRegistryActualExePath(string productName) => GetRegistryValue(productName, "ActualExePath");

        static string GetRegistryValue(string productName, string registryKey)
        {
            string version = null;

            // Opens the 32-bit view of HKEY_LOCAL_MACHINE; on 64-bit Windows this resolves to the
            // WOW6432Node branch.
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                .OpenSubKey("SOFTWARE\\Velsatec\\" + productName);

            // A missing key and a value that is not a string both give null.
            if (key != null) version = key.GetValue(registryKey) as string;

            return version;
        }
    }
}
