// Stand-in for Sytazo.Net.Http: how much of an upload has been sent.
namespace Sytazo.Net.Http
{
    public class UploadProgress
    {
        public UploadProgress(long sentBytes, long totalBytes)
        {
            SentBytes = sentBytes;
            TotalBytes = totalBytes;
        }

        public long SentBytes { get; }

        public long TotalBytes { get; }
    }
}
