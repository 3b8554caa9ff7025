// Stand-in for Sytazo.Net.HttpServices: what a response filter sees of an answer or a failed send.
using System;
using System.Net.Http;

namespace Sytazo.Net.HttpServices
{
    public class HttpResponseMessageWrapper
    {
        public HttpResponseMessageWrapper(HttpResponseMessage? httpResponseMessage, Exception? exception)
        {
            HttpResponseMessage = httpResponseMessage;
            Exception = exception;
        }

        public HttpResponseMessage? HttpResponseMessage { get; }

        public Exception? Exception { get; }
    }
}
