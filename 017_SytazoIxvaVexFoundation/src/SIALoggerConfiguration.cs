/*
 * Sets up the global logger once at startup. Logs are written under a Log folder in the
 * application data folder, with a 5 MiB limit per file. Message and fatal entries use the same
 * multi-line block format, while info entries use a single bracketed line. The app version is
 * captured once when ConfigureLog runs, so every entry shows the version from startup.
 */
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Utils;
using System.IO;
using System.Windows;
using Sytazo.Windows;

namespace Sytazo.IxvaVex.Foundation
{
    public static class SIALoggerConfiguration
    {
        public static void ConfigureLog()
        {
            string logFolder = GetLogFolder();
            string? appVersion = SIA.AppInfo.Version;

            // The size limit is 5 * 1024 * 1024 = 5,242,880 bytes; the class line in the block
            // formats is fixed text and does not depend on the log context.
            var loggerConfiguration = new LoggerConfiguration(logFolder)
            {
                DefaultMaximumFileSize = 5 * 1024 * 1024,
                MessageLogValuesFormatter = new DelegateLogValuesFormatter(context =>
                    "***************************************************************\r\n\r\n" +
                    $"应用版本：  {appVersion}\r\n" +
                    $"记录时间：  {context.DateTime:yyyy-MM-dd HH:mm:ss,fff}\r\n" +
                    $"线程ID  ：  [{FormatThreadInfo(in context)}]\r\n" +
                    $"日志级别：  {DefaultLogLevelConverter.LogLevelToText(context.LogLevel).ToUpper()}\r\n" +
                    "出错类  ：  LastMessageLog property:[(null)] - \r\n" +
                    $"错误描述：  {DefaultLogLevelConverter.LogLevelToText(context.LogLevel)} {context.LogMessage}{(context.Exception != null ? " " + context.Exception?.ToString() : string.Empty)}\r\n\r\n"),
                FatalLogValuesFormatter = new DelegateLogValuesFormatter(context =>
                    "***************************************************************\r\n\r\n" +
                    $"应用版本：  {appVersion}\r\n" +
                    $"记录时间：  {context.DateTime:yyyy-MM-dd HH:mm:ss,fff}\r\n" +
                    $"线程ID  ：  [{FormatThreadInfo(in context)}]\r\n" +
                    $"日志级别：  {DefaultLogLevelConverter.LogLevelToText(context.LogLevel).ToUpper()}\r\n" +
                    "出错类  ：  LastMessageLog property:[(null)] - \r\n" +
                    $"错误描述：  {DefaultLogLevelConverter.LogLevelToText(context.LogLevel)} {context.LogMessage}{(context.Exception != null ? " " + context.Exception?.ToString() : string.Empty)}\r\n\r\n"),
                InfoLogValuesFormatter = new DelegateLogValuesFormatter(context => $"[{context.DateTime:yyyy-MM-dd HH:mm:ss,fff}][{appVersion}]{DefaultLogLevelConverter.LogLevelToText(context.LogLevel)} {context.LogMessage}{(context.Exception != null ? " " + context.Exception?.ToString() : string.Empty)}")
            };

            // The disposer hook subscribes to Application.Exit on the UI dispatcher. On exit, the
            // handler waits on NotifyAndWaitLoggerDisposedAsync through AwaitByPushFrame, so
            // pending log output is handled before shutdown continues. This needs
            // Application.Current to exist when the hook runs.
            loggerConfiguration.ConfigureLoggerDisposer(disposer =>
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Application.Current.Exit += (_, _) =>
                    {
                        DispatcherTaskUtils.AwaitByPushFrame(disposer.NotifyAndWaitLoggerDisposedAsync());
                    };
                });
            });

            Log.Configure(loggerConfiguration);
        }

        private static string GetLogFolder()
        {
            return Path.Combine(SIA.Path.ApplicationDataFolder, "Log");
        }

        /// <summary>
        /// Gives the name and id when the thread has a name, for example "Worker" and 7 give
        /// "Worker:7". An unnamed thread gives just "7".
        /// </summary>
        internal static string FormatThreadInfo(in LogValueContext context)
        {
            if (string.IsNullOrEmpty(context.ThreadName))
            {
                return context.ThreadId.ToString();
            }

            return $"{context.ThreadName}:{context.ThreadId}";
        }
    }
}
