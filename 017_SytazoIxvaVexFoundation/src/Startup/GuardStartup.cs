/*
 * Launches the separate guard process at startup, after the Foundation task and before CoreUI. If
 * the guard's named mutex already exists, a guard is taken to be running and nothing is started.
 * Otherwise the guard executable is launched without a window, and a launch failure is only logged
 * so startup continues.
 */
using Sytazo.IO;
using Sytazo.IxvaVex.Api.GuardConfigurations;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using dotnetCampus.ApplicationStartupManager;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation.Startup
{
    /// <summary>
    /// 用于开启隔离于本应用程序的拉起进程
    /// 注意：在 Debug 时本解决方案默认生成的可执行文件名为 IxvaVex.exe，所以在根据可执行文件名打开进程时 Debug 需要关闭
    /// </summary>
    [StartupTask(BeforeTasks = "CoreUI", AfterTasks = "Foundation")]
    sealed class GuardStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            if (Mutex.TryOpenExisting(GuardConfiguration.GetGuardProcessMutexName(), out var mutex))
            {
                // Only the mutex's existence matters here, so the opened handle is released
                // immediately.
                mutex.Dispose();
                return CompletedTask;
            }

            try
            {
                _ = Process.Start(new ProcessStartInfo(GuardConfiguration.GetGuardApplicationFile().FullName)
                {
                    CreateNoWindow = true
                });
            }
            catch (Exception ex)
            {
                // 如果在每次启动前检查到了守卫进程启动失败，会跳过这个进程的启动
                Log.Warn($"[{nameof(GuardStartup)}] Start Guard Process", ex);
            }
            return CompletedTask;
        }
    }
}
