// Stand-in for Sytazo.Net.Http.DownloadProgress (the maker's HTTP library).
namespace Sytazo.Net.Http
{
    /// <summary>
    /// Bytes received so far and in all.
    /// </summary>
    public class DownloadProgress
    {
        public DownloadProgress(long currentProgress, long totalProgress)
        {
            CurrentProgress = currentProgress;
            TotalProgress = totalProgress;
        }

        public long CurrentProgress { get; }

        public long TotalProgress { get; }
    }
}
