// Stand-in for Sytazo.Net.WebServices: a multipart upload to an absolute url with extra form and header fields.
using System.Collections.Generic;

namespace Sytazo.Net.WebServices
{
    public class UploadFileRequest : Http.HttpRequest
    {
        public UploadFileRequest()
        {
            Method = Http.RequestMethods.Post;
        }

        public IDictionary<string, string>? FormFields { get; set; }

        public IDictionary<string, string>? HeaderFields { get; set; }

        public string? Hash { get; set; }
    }
}
