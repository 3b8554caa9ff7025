/*
 * Registers a UdiClient in the container and keeps its SSE stream running. The client is built
 * inside the factory given to the container. It gets a logger that forwards to the application log
 * with a "[UDI] " prefix, handlers for connect and disconnect, and a first SSE start attempt. Each
 * disconnect starts the bounded retry loop again.
 */
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.Udi;
using Sytazo.Udi.Client;

using dotnetCampus.ApplicationStartupManager;

using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Communication.Startup
{
    [StartupTask(BeforeTasks = StartupTaskNames.CoreUI, AfterTasks = StartupTaskNames.Foundation, CriticalLevel = StartupCriticalLevel.High)]
    public class UdiStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            Log.Info("[Udi] 初始化 UDI 服务.");
            Container.Current.Set<UdiClient>(() =>
                {
                    var client = new UdiClient(
                        "YOUR_UDI_APP_KEY", new UdiLogger());

                    client.SSEConnected += UdiClient_SSEConnected;
                    client.SSEDisconnected += UdiClient_SSEDisconnected;
                    // 连接成功后会自动启动SSE不需要再手动调用,但是会有一定几率会失败.
                    TryToStartSSE(client);

                    return client;
                }
            );
            return base.RunAsync(context);
        }

        private static void UdiClient_SSEConnected(object? sender, System.EventArgs e)
        {
            Log.Info("SSEConnected");
        }

        private static void UdiClient_SSEDisconnected(object? sender, System.EventArgs e)
        {
            Log.Warn("SSEDisconnected");
            // The sender is the client whose stream dropped, so the retry loop runs on that same
            // client.
            TryToStartSSE(sender as UdiClient);
        }

        /// <summary>
        /// 启动SSE 会重试20次
        /// </summary>
        /// <param name="udiClient"></param>
        private static void TryToStartSSE(UdiClient? udiClient)
        {
            // Runs in the background without being awaited, so the factory and the disconnect
            // handler return at once.
            _ = Task.Run(async () =>
            {
                int retryCount = 0;
                // Makes at most 20 attempts: the first 10 each wait 15 seconds and the next 10
                // each wait 30 seconds, up to 450 seconds in all.
                while (retryCount <20)
                {
                    // Checked before each attempt, so the loop ends once a stream is connected,
                    // whoever connected it.
                    if (udiClient!.IsSSEConnect)
                        return;

                    udiClient.StartSSE();
                    if (retryCount < 10)
                    {
                        await Task.Delay(System.TimeSpan.FromSeconds(15));
                    }
                    else
                    {
                        await Task.Delay(System.TimeSpan.FromSeconds(30));
                    }
                    retryCount++;
                }
                Log.Warn("TryToStartSSE failed. Max retry count exceed.");
            });
        }

        /// <summary>
        /// Adapts ILogger to the application log: each level adds the "[UDI] " prefix and passes
        /// the exception on only when one is given.
        /// </summary>
        private class UdiLogger : ILogger
        {
            public void Error(string message, System.Exception? exception = null)
            {
                if (exception == null)
                {
                    Log.Error("[UDI] " + message);
                }
                else
                {
                    Log.Error("[UDI] " + message, exception);
                }
            }

            public void Info(string message, System.Exception? exception = null)
            {
                if (exception == null)
                {
                    Log.Info("[UDI] " + message);
                }
                else
                {
                    Log.Info("[UDI] " + message, exception);
                }
            }

            public void Warn(string message, System.Exception? exception = null)
            {
                if (exception == null)
                {
                    Log.Warn("[UDI] " + message);
                }
                else
                {
                    Log.Warn("[UDI] " + message, exception);
                }
            }
        }
    }
}
