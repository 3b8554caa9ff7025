// Stand-in for Sytazo.Net.Http.DownloadFileRequest (the maker's HTTP library).
namespace Sytazo.Net.Http
{
    /// <summary>
    /// A GET whose body is saved to <see cref="FilePath"/>.
    /// </summary>
    public class DownloadFileRequest : HttpRequest
    {
        public string FilePath { get; set; } = string.Empty;

        /// <summary>
        /// Milliseconds until the response headers must arrive; 0 for the client's default.
        /// </summary>
        public int TimeOut { get; set; }
    }
}
