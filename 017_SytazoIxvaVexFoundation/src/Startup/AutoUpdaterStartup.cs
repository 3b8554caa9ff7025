/*
 * Starts the hourly update check during application startup, after the AppReady task and before
 * StartupCompleted.
 */
using Sytazo.IxvaVex.Api.GuardConfigurations;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Foundation.Update;
using dotnetCampus.ApplicationStartupManager;
using System;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation.Startup
{
    /// <summary>
    /// 自动升级功能（时间间隔，每隔1个小时）
    /// </summary>
    [StartupTask(BeforeTasks = "StartupCompleted", AfterTasks = "AppReady")]
    sealed class AutoUpdaterStartup : StartupTask
    {
        /// <inheritdoc/>
        /// <param name="context">启动上下文。</param>
        protected override Task RunAsync(StartupContext context)
        {
            // Run is not awaited, so this startup task finishes immediately while the check loop
            // continues in the background.
            Run();
            return base.RunAsync(context);
        }

        static async void Run()
        {
            while (true)
            {
                await SIAUpdater.CheckAutoUpdate();
                // The hour is counted from the end of each check, so a long install pushes later
                // checks back.
                await Task.Delay(TimeSpan.FromHours(1));
            }
        }
    }
}
