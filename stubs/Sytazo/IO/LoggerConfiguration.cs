// Stand-in for Sytazo.IO: a log written to text files in one folder, one file a day, a new file
// whenever the current one reaches DefaultMaximumFileSize. Debug and Info entries use the info
// format, Warn and Error the message format, Fatal the fatal format.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Sytazo.IO
{
    public class LoggerConfiguration
    {
        private readonly object _locker = new();

        public LoggerConfiguration(string folder)
        {
            Folder = folder;
        }

        public string Folder { get; }

        public long DefaultMaximumFileSize { get; set; } = 10 * 1024 * 1024;

        public ILogValuesFormatter? MessageLogValuesFormatter { get; set; }

        public ILogValuesFormatter? FatalLogValuesFormatter { get; set; }

        public ILogValuesFormatter? InfoLogValuesFormatter { get; set; }

        /// <summary>
        /// Hands the hook its disposer at once. A hook that cannot be installed (no UI framework in
        /// this process) leaves the log working; the failure is written once the log is configured.
        /// </summary>
        public void ConfigureLoggerDisposer(Action<LoggerDisposer> configure)
        {
            try
            {
                configure(new LoggerDisposer(this));
            }
            catch (Exception ex)
            {
                _disposerFailure = ex;
            }
        }

        internal void OnConfigured()
        {
            if (_disposerFailure is { } failure)
            {
                Write(LogLevel.Warn, "The logger disposer could not be installed.", failure);
            }
        }

        private Exception? _disposerFailure;

        internal void Write(LogLevel level, string message, Exception? exception)
        {
            var thread = Thread.CurrentThread;
            var context = new LogValueContext(DateTime.Now, level, message, exception, thread.Name, thread.ManagedThreadId);
            var formatter = level switch
            {
                LogLevel.Debug or LogLevel.Info => InfoLogValuesFormatter,
                LogLevel.Fatal => FatalLogValuesFormatter,
                _ => MessageLogValuesFormatter,
            };
            var text = formatter?.Format(in context)
                       ?? $"[{context.DateTime:yyyy-MM-dd HH:mm:ss,fff}]{DefaultLogLevelConverter.LogLevelToText(level)} {message}{(exception != null ? " " + exception : string.Empty)}";

            lock (_locker)
            {
                try
                {
                    Directory.CreateDirectory(Folder);
                    File.AppendAllText(GetCurrentFile(context.DateTime), text + Environment.NewLine, Encoding.UTF8);
                }
                catch (IOException)
                {
                    // A log that cannot be written must not break the program.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        internal void Flush()
        {
            lock (_locker)
            {
                // Entries are written as they come; taking the lock waits for the one in progress.
            }
        }

        private string GetCurrentFile(DateTime dateTime)
        {
            var name = dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            for (var index = 0; ; index++)
            {
                var file = Path.Combine(Folder, index == 0 ? $"{name}.log" : $"{name}_{index}.log");
                if (!File.Exists(file) || new FileInfo(file).Length < DefaultMaximumFileSize)
                {
                    return file;
                }
            }
        }
    }
}
