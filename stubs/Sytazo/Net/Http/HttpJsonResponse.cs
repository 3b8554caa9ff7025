// Stand-in for Sytazo.Net.Http: the base of a JSON response; the HTTP service fills in the status and error.
using System;
using System.Net;
using System.Text.Json.Serialization;

namespace Sytazo.Net.Http
{
    public abstract class HttpJsonResponse
    {
        [JsonIgnore]
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// Why the request failed or its body could not be read; null on success.
        /// </summary>
        [JsonIgnore]
        public Exception? Error { get; set; }
    }
}
