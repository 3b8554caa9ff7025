// Stand-in for Sytazo.Net: the raw outcome of one attempt, shown to a host backup handler.
using System;
using System.Net;

namespace Sytazo.Net
{
    public class HttpWebResponseWrapper
    {
        public HttpWebResponseWrapper(HttpStatusCode statusCode, Exception? error)
        {
            StatusCode = statusCode;
            Error = error;
        }

        public HttpStatusCode StatusCode { get; }

        public Exception? Error { get; }
    }
}
