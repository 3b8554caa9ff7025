// Stand-in for Sytazo.IO: lets the program wait, on exit, until the log has written everything.
using System.Threading.Tasks;

namespace Sytazo.IO
{
    public class LoggerDisposer
    {
        private readonly LoggerConfiguration _configuration;

        internal LoggerDisposer(LoggerConfiguration configuration) => _configuration = configuration;

        public Task NotifyAndWaitLoggerDisposedAsync()
        {
            _configuration.Flush();
            return Task.CompletedTask;
        }
    }
}
