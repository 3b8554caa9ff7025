/*
 * Registers the instant messaging provider, connects it with a newly generated ID, runs the IM
 * communication manager, and disposes the provider when the WPF application exits.
 */
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Communication.IM;
using Sytazo.IxvaVex.Utils;

using dotnetCampus.ApplicationStartupManager;

using System;
using System.Threading.Tasks;
using System.Windows;

namespace Sytazo.IxvaVex.Communication.Startup
{
    [StartupTask(BeforeTasks = StartupTaskNames.CoreUI, AfterTasks = StartupTaskNames.Foundation, CriticalLevel = StartupCriticalLevel.High)]
    public sealed class InstantMessagingStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            Container.Current.Set<IInstantMessageProvider>(() => InstantMessagingProvider.Instance);
            InstantMessagingProvider.Instance.InitializeConnect(GenerateIMUid());

            _manager.Run();

            // The Exit subscription is queued on the UI dispatcher, so it is added on the UI
            // thread rather than inline.
            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                Application.Current.Exit += (sender, args) =>
                {
                    InstantMessagingProvider.Instance.Dispose();
                };
            });
            return CompletedTask;
        }

        /// <summary>
        /// 生成一个机器上唯一的ID
        /// </summary>
        /// <returns></returns>
        private string GenerateIMUid()
        {
            // Hashes a new random GUID to a 64-bit CRC; its 8 bytes give 12 Base64 characters, and
            // after '/' and '+' are swapped and the one '=' is dropped, an 11-character URL-safe
            // string remains, different on each call.
            return Convert.ToBase64String(BitConverter.GetBytes(Crc64.Compute(Guid.NewGuid().ToByteArray())))
                .Replace('/', '_').Replace('+', '-').Replace("=", "");
        }

        private readonly IMCommunicationManager _manager = new IMCommunicationManager();
    }
}
